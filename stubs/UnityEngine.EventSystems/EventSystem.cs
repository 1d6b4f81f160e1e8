// Stand-in for UnityEngine.EventSystems' EventSystem and input module (Unity is not on this machine). The host
// says which GameObject the mouse is over (it does no raycasting) and the static calls below send the pointer
// events to it as Unity's EventSystem would: enter/exit along the hierarchy, down/up/click and drags to the
// nearest object (the target or a parent) with an active handler.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public static class EventSystem
    {
        // Unity's default pixelDragThreshold: how far a pressed pointer moves before a drag starts.
        const float DragThreshold = 10f;

        static PointerEventData _pointer = new PointerEventData();
        static bool _pressed;

        // The pointer's state (the host reads what it is over).
        public static PointerEventData Pointer
        {
            get { return _pointer; }
        }

        // Whether pointer events reach go: active, and no CanvasGroup above it turns raycasts off.
        public static bool IsRaycastTarget(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            return CanvasGroup.RaycastsReach(go.transform);
        }

        // The pointer moves to screenPos over go (null = over nothing): exit/enter, then drag while pressed.
        public static void Move(GameObject go, Vector2 screenPos)
        {
            if (go != null && !IsRaycastTarget(go))
            {
                go = null;
            }
            _pointer.position = screenPos;
            HandleEnterExit(go);
            if (!_pressed || _pointer.pointerDrag == null)
            {
                return;
            }
            if (!_pointer.dragging)
            {
                if ((_pointer.pressPosition - _pointer.position).sqrMagnitude < DragThreshold * DragThreshold)
                {
                    return;
                }
                _pointer.dragging = true;
            }
            // Once a drag starts, the pressed object (if another one) is released and no click follows.
            if (_pointer.pointerPress != _pointer.pointerDrag)
            {
                Execute<IPointerUpHandler>(_pointer.pointerPress, h => h.OnPointerUp(_pointer));
                _pointer.eligibleForClick = false;
                _pointer.pointerPress = null;
            }
            Execute<IDragHandler>(_pointer.pointerDrag, h => h.OnDrag(_pointer));
        }

        // The button goes down at screenPos over go. Returns false when go does not take pointer events.
        public static bool Press(GameObject go, Vector2 screenPos)
        {
            Move(go, screenPos);
            if (_pressed)
            {
                Release(go, screenPos);
            }
            _pressed = true;
            GameObject over = _pointer.pointerEnter;
            _pointer.pressPosition = screenPos;
            _pointer.eligibleForClick = true;
            _pointer.dragging = false;
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(_pointer));
            if (pressed == null)
            {
                pressed = GetEventHandler<IPointerClickHandler>(over);
            }
            _pointer.pointerPress = pressed;
            _pointer.pointerDrag = GetEventHandler<IDragHandler>(over);
            return over != null;
        }

        // The button comes up at screenPos over go: up to the pressed object, then a click if it is still over
        // that object.
        public static void Release(GameObject go, Vector2 screenPos)
        {
            if (!_pressed)
            {
                Move(go, screenPos);
                return;
            }
            // As in Unity, the release is handled before the move's exit/enter (and no drag step follows it).
            GameObject over = IsRaycastTarget(go) ? go : null;
            _pointer.position = screenPos;
            _pressed = false;
            Execute<IPointerUpHandler>(_pointer.pointerPress, h => h.OnPointerUp(_pointer));
            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(over);
            if (_pointer.pointerPress != null && _pointer.pointerPress == clickHandler && _pointer.eligibleForClick)
            {
                Execute<IPointerClickHandler>(_pointer.pointerPress, h => h.OnPointerClick(_pointer));
            }
            _pointer.eligibleForClick = false;
            _pointer.pointerPress = null;
            _pointer.dragging = false;
            _pointer.pointerDrag = null;
            HandleEnterExit(over);
        }

        // Calls the named public method without parameters on go or, failing that, on its first component
        // that has it: what an EventTrigger or Button entry set in the Inspector does. Returns false when
        // nothing has a method by that name.
        public static bool Send(GameObject go, string method)
        {
            return go != null && PersistentCall.Call(go, method);
        }

        // Enter goes to each object from the new target up to the first ancestor shared with the old one;
        // exit to each old object up to it.
        static void HandleEnterExit(GameObject target)
        {
            GameObject old = _pointer.pointerEnter;
            if (old == target && (old == null || _pointer.hovered.Contains(old)))
            {
                return;
            }
            Transform common = null;
            if (old != null && target != null)
            {
                for (Transform t = old.transform; t != null && common == null; t = t.parent)
                {
                    if (target.transform == t || target.transform.IsChildOf(t))
                    {
                        common = t;
                    }
                }
            }
            var kept = new List<GameObject>();
            foreach (GameObject h in _pointer.hovered)
            {
                if (h == null)
                {
                    continue;
                }
                if (common != null && (h.transform == common || common.IsChildOf(h.transform)))
                {
                    kept.Add(h);
                }
                else
                {
                    Execute<IPointerExitHandler>(h, x => x.OnPointerExit(_pointer));
                }
            }
            _pointer.hovered = kept;
            _pointer.pointerEnter = target;
            if (target == null)
            {
                return;
            }
            for (Transform t = target.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, x => x.OnPointerEnter(_pointer));
                _pointer.hovered.Add(t.gameObject);
            }
        }

        // Sends the event to every active handler on go; true if there was one.
        static bool Execute<T>(GameObject go, Action<T> send) where T : class
        {
            if (go == null)
            {
                return false;
            }
            List<T> handlers = Handlers<T>(go);
            foreach (T handler in handlers)
            {
                send(handler);
            }
            return handlers.Count > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> send) where T : class
        {
            GameObject target = GetEventHandler<T>(go);
            Execute(target, send);
            return target;
        }

        // The nearest object, go or a parent, with an active handler of T.
        public static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return list;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                T handler = c as T;
                Behaviour b = c as Behaviour;
                if (handler != null && (b == null || b.isActiveAndEnabled))
                {
                    list.Add(handler);
                }
            }
            return list;
        }
    }
}
