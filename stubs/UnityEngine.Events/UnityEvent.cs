// Stand-in for UnityEngine.Events' UnityEvent (Unity is not on this machine): persistent calls from the prefab
// (see PersistentCall) run first, then the listeners added by code, in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> calls = new List<PersistentCall>();

        protected void InvokePersistent(object arg, bool hasArg)
        {
            if (calls == null)
            {
                return;
            }
            foreach (PersistentCall call in calls.ToArray())
            {
                call.Invoke(arg, hasArg);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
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
            InvokePersistent(null, false);
            foreach (UnityAction action in Listeners.ToArray())
            {
                action();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        // Listeners added by code are not serialized, so a clone starts without them.
        [NonSerialized]
        List<UnityAction<T0>> _listeners;

        List<UnityAction<T0>> Listeners
        {
            get { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); }
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (UnityAction<T0> action in Listeners.ToArray())
            {
                action(arg0);
            }
        }
    }
}
