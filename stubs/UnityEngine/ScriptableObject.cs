// Stand-in for UnityEngine.ScriptableObject (Unity is not on this machine): data assets; OnEnable runs when
// one is created or loaded.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Enable();
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal void Enable()
        {
            Messages.Call(this, "OnEnable");
        }
    }
}
