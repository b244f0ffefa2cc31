// Stand-in for Unity's UnityEngine.EventSystems: an event system whose raycast returns whatever the
// host has placed under the pointer, and the raycast result types the project sorts. Not Unity's
// code.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; }

        /// <summary>
        /// What the host's scene has under the pointer; every raycast hits all of it.
        /// </summary>
        public List<RaycastResult> objectsUnderPointer { get; } = new List<RaycastResult>();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(objectsUnderPointer);
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public class BaseRaycaster
    {
        public BaseRaycaster rootRaycaster => this;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
    }
}
