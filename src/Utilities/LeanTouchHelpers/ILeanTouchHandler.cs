using System.Collections.Generic;
using Lean.Touch;

namespace BraviLor.Scripts.Utilities.LeanTouchHelpers
{
    /// <summary>
    /// A UI component that takes the touches UITouchManager routes to it.
    /// </summary>
    public interface ILeanTouchHandler
    {
        enum State
        {
            Down,
            Active,
            Up
        }

        void OnFingerUpdate(LeanFinger finger, State state);
        void OnGestureUpdate(List<LeanFinger> fingers, State state);
    }
}
