// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData (Unity is not on this machine):
// what the one mouse pointer is doing, as the dispatcher in EventSystem fills it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public InputButton button = InputButton.Left;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public bool dragging;
        public bool eligibleForClick;
        public List<GameObject> hovered = new List<GameObject>();
    }
}
