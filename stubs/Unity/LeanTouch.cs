// Stand-in for the Lean Touch plug-in: its finger type, carrying the project's handler fields, and
// the static events the project subscribes to, raised by the host through UpdateFingers. Not Lean
// Touch's code.
using System;
using System.Collections.Generic;
using BraviLor.Scripts.Utilities.LeanTouchHelpers;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public bool Down;
        public bool Up;
        public Vector2 ScreenPosition;
        public ILeanTouchHandler TriggeredHandler;
        public bool BubbleUps;
    }

    public static class LeanTouch
    {
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<List<LeanFinger>> OnGesture;

        /// <summary>
        /// One frame of touches: each finger that went down this frame, then the gesture of all.
        /// </summary>
        public static void UpdateFingers(List<LeanFinger> fingers)
        {
            foreach (var finger in fingers)
            {
                if (finger.Down)
                {
                    OnFingerDown?.Invoke(finger);
                }
            }

            OnGesture?.Invoke(fingers);
        }
    }
}
