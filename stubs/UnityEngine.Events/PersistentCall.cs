// Stand-in for the persistent (Inspector-set) calls of UnityEngine.Events' UnityEvent (Unity is not on this machine):
// a target object and the name of a method without parameters, filled from prefab JSON and invoked by reflection.
using System;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;

        public void Invoke()
        {
            if (target == null || string.IsNullOrEmpty(method))
            {
                return;
            }
            if (!Call(target, method))
            {
                Debug.LogError("UnityEvent: no method " + method + " on " + target.name + " (" + target.GetType().Name + ")");
            }
        }

        // Calls the named public method without parameters on obj; a GameObject target also tries its
        // components, in order. Returns false when nothing has a method by that name.
        public static bool Call(Object obj, string methodName)
        {
            if (TryCall(obj, methodName))
            {
                return true;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c != null && TryCall(c, methodName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        static bool TryCall(object obj, string methodName)
        {
            MethodInfo m = obj.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (m == null)
            {
                return false;
            }
            m.Invoke(obj, null);
            return true;
        }
    }
}
