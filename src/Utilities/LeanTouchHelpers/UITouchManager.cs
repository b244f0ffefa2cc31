/*
 * Routes LeanTouch input to ILeanTouchHandler components on UI objects. When a finger goes down,
 * it raycasts the UI at that point, sorts the hits as Unity's EventSystem does and stores the
 * chosen handler on finger.TriggeredHandler. The handler is chosen only once per finger, at that
 * moment. On each gesture update, fingers are grouped by their stored handler: a lone finger gets
 * OnFingerUpdate with its own state, and a group of two or more gets OnGestureUpdate with one
 * combined state.
 */
using System;
using System.Collections.Generic;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BraviLor.Scripts.Utilities.LeanTouchHelpers
{
    public class UITouchManager
    {
        private readonly EventSystem _eventSystem;
        /// <summary>
        /// Kept in a static field so that every sort reuses one delegate.
        /// </summary>
        private static readonly Comparison<RaycastResult> RaycastComparer = DefaultRaycastComparer;

        public UITouchManager()
        {
            // The raycast uses this captured EventSystem, so one must be current when the manager
            // is constructed.
            _eventSystem = EventSystem.current;
            LeanTouch.OnFingerDown += OnFingerDown;
            LeanTouch.OnGesture += OnGesture;
        }

        ~UITouchManager()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            LeanTouch.OnGesture -= OnGesture;
        }

        /// <summary>
        /// Copy of Unity's default raycast comparer
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        private static int DefaultRaycastComparer(RaycastResult lhs, RaycastResult rhs)
        {
            // Hits are ordered as follows: higher sorting layer first, then higher sortingOrder,
            // then greater depth under the same root raycaster, then nearer distance, then lower
            // index. For example, sortingOrder 5 sorts ahead of 2 because rhs is compared with
            // lhs.
            if (lhs.sortingLayer != rhs.sortingLayer)
            {
                var rid = SortingLayer.GetLayerValueFromID(rhs.sortingLayer);
                var lid = SortingLayer.GetLayerValueFromID(lhs.sortingLayer);
                return rid.CompareTo(lid);
            }

            if (lhs.sortingOrder != rhs.sortingOrder)
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);

            if (lhs.depth != rhs.depth && lhs.module.rootRaycaster == rhs.module.rootRaycaster)
                return rhs.depth.CompareTo(lhs.depth);

            if (Math.Abs(lhs.distance - rhs.distance) >= float.Epsilon)
                return lhs.distance.CompareTo(rhs.distance);

            return lhs.index.CompareTo(rhs.index);
        }

        private void OnFingerDown(LeanFinger finger)
        {
            if (!GetTriggerHandler(finger, out var handler))
                return;

            finger.TriggeredHandler = handler;
        }

        private void OnGesture(List<LeanFinger> fingers)
        {
            foreach (var handlerGroup in GroupGesturesByHandlers(fingers))
            {
                // A group is created only when a finger is added to it, so a group here has at
                // least one finger.
                if (handlerGroup.Value.Count < 2)
                {
                    var finger = handlerGroup.Value[0];
                    var fingerState = GetFingerState(finger);
                    finger.TriggeredHandler?.OnFingerUpdate(finger, fingerState);
                    continue;
                }

                var state = GetGestureState(handlerGroup.Value);
                handlerGroup.Key.OnGestureUpdate(handlerGroup.Value, state);
            }
        }

        private static Dictionary<ILeanTouchHandler, List<LeanFinger>> GroupGesturesByHandlers(
            List<LeanFinger> fingers)
        {
            var handlerGroup = new Dictionary<ILeanTouchHandler, List<LeanFinger>>();
            foreach (var finger in fingers)
            {
                var handler = finger.TriggeredHandler;
                // Fingers whose down raycast found no handler are skipped and get no updates.
                if (handler == null) continue;
                if (!handlerGroup.TryGetValue(handler, out var list))
                {
                    list = new List<LeanFinger>(1);
                    handlerGroup.Add(handler, list);
                }

                list.Add(finger);
            }

            return handlerGroup;
        }

        /// <summary>
        /// This returns the first state in list order that is not Active. For example, [Active, Up,
        /// Down] gives Up, and if every finger is Active the result is Active.
        /// </summary>
        private static ILeanTouchHandler.State GetGestureState(List<LeanFinger> gestureFingers)
        {
            var fingerState = ILeanTouchHandler.State.Active;
            foreach (var gestureFinger in gestureFingers)
            {
                fingerState = GetFingerState(gestureFinger);
                if (fingerState != ILeanTouchHandler.State.Active)
                    break;
            }

            return fingerState;
        }

        private static ILeanTouchHandler.State GetFingerState(LeanFinger finger)
        {
            // Down is checked before Up, so a finger reporting both in one frame counts as Down.
            if (finger.Down)
                return ILeanTouchHandler.State.Down;
            return finger.Up ? ILeanTouchHandler.State.Up : ILeanTouchHandler.State.Active;
        }

        private bool GetTriggerHandler(LeanFinger finger, out ILeanTouchHandler handler)
        {
            var raycastResults = new List<RaycastResult>();
            var pointerEventData = new PointerEventData(EventSystem.current)
            {
                position = finger.ScreenPosition
            };

            _eventSystem.RaycastAll(pointerEventData, raycastResults);
            if (raycastResults.Count == 0)
            {
                handler = null;
                return false;
            }

            raycastResults.Sort(RaycastComparer);
            // A handler on the topmost hit is used directly, and BubbleUps is false.
            raycastResults[0].gameObject.TryGetComponent(out handler);

            if (handler != null)
            {
                finger.BubbleUps = false;
                return true;
            }

            // Otherwise, the first deeper hit that has a handler wins, and BubbleUps is set to
            // true to mark that the handler is not on the topmost object.
            for (var i = 1; i < raycastResults.Count; ++i)
            {
                raycastResults[i].gameObject.TryGetComponent(out handler);
                if (handler == null) continue;
                finger.BubbleUps = true;
                return true;
            }

            // Here handler is null, because no hit carried one.
            return false;
        }
    }
}
