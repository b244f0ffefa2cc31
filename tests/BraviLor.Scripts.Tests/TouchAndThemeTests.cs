/*
 * Covers touch routing and theme styling, with no server involved. The first test puts a
 * GameObject carrying a recording handler under the pointer. It feeds fingers through
 * LeanTouch.UpdateFingers to check that UITouchManager delivers finger and gesture callbacks to
 * that handler, even when a handler-less object lies on top. The second test checks that
 * ThemeUtility.UpdateTextColour keeps a single style per name in the TMP style sheet and that the
 * last colour wins.
 */
using System.Collections.Generic;
using System.Linq;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.LeanTouchHelpers;
using Lean.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using State = BraviLor.Scripts.Utilities.LeanTouchHelpers.ILeanTouchHandler.State;

namespace BraviLor.Scripts.Tests
{
    public class TouchAndThemeTests
    {
        /// <summary>
        /// Records every finger state and every gesture, with its finger count, in the order the
        /// callbacks arrive.
        /// </summary>
        private class TouchHandler : MonoBehaviour, ILeanTouchHandler
        {
            public readonly List<State> FingerStates = new List<State>();
            public readonly List<(int Fingers, State State)> Gestures = new List<(int, State)>();

            public void OnFingerUpdate(LeanFinger finger, State state)
            {
                FingerStates.Add(state);
            }

            public void OnGestureUpdate(List<LeanFinger> fingers, State state)
            {
                Gestures.Add((fingers.Count, state));
            }
        }

        [Fact]
        public void Touches_GoToTheHandlerUnderTheFinger()
        {
            var eventSystem = new EventSystem();
            EventSystem.current = eventSystem;
            // The manager is built only for what its constructor sets up; the instance itself is
            // not kept.
            _ = new UITouchManager();
            var handlerObject = new GameObject();
            var handler = handlerObject.AddComponent<TouchHandler>();
            // Stands in for a raycast hit, putting the handler's object under the pointer.
            eventSystem.objectsUnderPointer.Add(new RaycastResult { gameObject = handlerObject });

            var finger = new LeanFinger { Down = true };
            LeanTouch.UpdateFingers(new List<LeanFinger> { finger });
            Assert.Same(handler, finger.TriggeredHandler);
            // BubbleUps stays false because the handler's object was itself on top.
            Assert.False(finger.BubbleUps);
            Assert.Equal(new[] { State.Down }, handler.FingerStates);

            // A top object without a handler passes the touch down to the handler below it.
            eventSystem.objectsUnderPointer.Add(new RaycastResult { gameObject = new GameObject(), sortingOrder = 1 });
            var secondFinger = new LeanFinger { Down = true };
            LeanTouch.UpdateFingers(new List<LeanFinger> { secondFinger });
            Assert.Same(handler, secondFinger.TriggeredHandler);
            Assert.True(secondFinger.BubbleUps);

            // Two fingers on one handler make a gesture, which ends when one of them lifts.
            finger.Down = false;
            secondFinger.Down = false;
            secondFinger.Up = true;
            // Both fingers go in one update, and the test expects a single gesture reported with
            // two fingers and the Up state.
            LeanTouch.UpdateFingers(new List<LeanFinger> { finger, secondFinger });
            Assert.Equal((2, State.Up), handler.Gestures.Single());
        }

        [Fact]
        public void UpdateTextColour_ReplacesTheStyleOfThatName()
        {
            // Calling twice with one name must leave one style, holding the second colour.
            ThemeUtility.UpdateTextColour(ThemeUtility.ContainerHeaderTextStyle, new Color(1f, 0.5f, 0f, 1f));
            ThemeUtility.UpdateTextColour(ThemeUtility.ContainerHeaderTextStyle, new Color(0f, 0f, 1f, 0.5f));

            var style = Assert.Single(TMP_Settings.GetStyleSheet().styles, s => s.name == ThemeUtility.ContainerHeaderTextStyle);
            // Worked numbers: (0, 0, 1, 0.5) scales to 0, 0, 255 and 127.5, which rounds to 128,
            // giving "0000FF80".
            Assert.Equal("<color=#0000FF80>", style.styleOpeningDefinition);
            Assert.Equal("</color>", style.styleClosingDefinition);
        }
    }
}
