// Stand-in for UnityEngine.EventSystems' PointerEventData (Unity is not on this machine): what the one mouse
// pointer is doing, as the dispatcher in EventSystem fills it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public bool dragging;
        public bool eligibleForClick;
        public List<GameObject> hovered = new List<GameObject>();
    }
}
