// Stand-in for UnityEngine.Serialization's FormerlySerializedAsAttribute (Unity is not on this machine): names a
// field's old serialized name, which no data uses.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
