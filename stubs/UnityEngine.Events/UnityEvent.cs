// Stand-in for UnityEngine.Events' UnityEvent (Unity is not on this machine): persistent calls from the prefab
// (see PersistentCall) run first, then the listeners added by code, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> calls = new List<PersistentCall>();

        // Listeners added by code are not serialized, so a clone starts without them.
        [NonSerialized]
        List<UnityAction> _listeners;

        List<UnityAction> Listeners
        {
            get { return _listeners ?? (_listeners = new List<UnityAction>()); }
        }

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void Invoke()
        {
            if (calls != null)
            {
                foreach (PersistentCall call in calls.ToArray())
                {
                    call.Invoke();
                }
            }
            foreach (UnityAction action in Listeners.ToArray())
            {
                action();
            }
        }
    }
}
