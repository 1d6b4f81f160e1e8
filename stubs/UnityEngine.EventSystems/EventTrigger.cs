// Stand-in for UnityEngine.EventSystems' EventTrigger (Unity is not on this machine): runs the entry whose
// eventID matches each pointer event it receives; the entries' calls are set in prefab JSON.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's enum also has PointerClick as 4, so Drag is 5 there but 4 here.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        Drag
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
        IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Unity's TriggerEvent is a UnityEvent&lt;BaseEventData&gt; and passes on the event data;
        /// this one passes none.
        /// </summary>
        [Serializable]
        public class TriggerEvent : UnityEvent
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType id)
        {
            if (triggers == null)
            {
                return;
            }
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry != null && entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke();
                }
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Run(EventTriggerType.PointerEnter); }
        public virtual void OnPointerExit(PointerEventData eventData) { Run(EventTriggerType.PointerExit); }
        public virtual void OnPointerDown(PointerEventData eventData) { Run(EventTriggerType.PointerDown); }
        public virtual void OnPointerUp(PointerEventData eventData) { Run(EventTriggerType.PointerUp); }
        public virtual void OnDrag(PointerEventData eventData) { Run(EventTriggerType.Drag); }
    }
}
