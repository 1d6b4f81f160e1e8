// Stand-in for what UnityEngine.Object.Instantiate does (Unity is not on this machine): copies a GameObject
// tree (every component's serialized fields, references into the tree remapped to the copies) or an asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Unity's serialization rule, used by Instantiate and the Resources loader: public (or [SerializeField])
    // non-static, non-readonly, non-[NonSerialized] fields; the backing field of a public auto-property counts too.
    internal static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] found;
            if (_fields.TryGetValue(type, out found))
                return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                        list.Add(f);
                }
            }
            found = list.ToArray();
            _fields[type] = found;
            return found;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        static bool IsSerialized(FieldInfo f)
        {
#pragma warning disable SYSLIB0050 // [NonSerialized] is still how Unity code marks a field as not data
            bool notSerialized = f.IsNotSerialized;
#pragma warning restore SYSLIB0050
            if (f.IsInitOnly || f.IsLiteral || notSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                return false;
            if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                return true;
            if (f.Name.EndsWith(">k__BackingField"))
            {
                string propName = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
                PropertyInfo p = f.DeclaringType.GetProperty(propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                // Unity serializes an auto-property's backing field only when it carries [field:
                // SerializeField], which the check above already accepts. This stub also copies
                // the backing field of any instance auto-property with a public setter.
                return p != null && p.SetMethod != null && p.SetMethod.IsPublic;
            }
            return false;
        }
    }

    internal static class Cloner
    {
        static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
                return CloneAsset(original);
            GameObject source = go ?? comp.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localRotation = rotation ?? source.transform.rotation;
            PlayerLoop.JoinScene(copy);
            return comp == null ? copy : (Object)map[comp];
        }

        // Builds the objects and empty components (no fields yet) of the copy, filling map.
        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            map[source] = copy;
            Transform st = source.transform;
            Transform ct = st is RectTransform ? copy.MakeRectTransform() : copy.transform;
            ct.CopyLocal(st);
            if (parent != null)
            {
                ct._parent = parent;
                parent._children.Add(ct);
            }
            map[st] = ct;
            foreach (Component c in source._components)
            {
                if (c is Transform || !Object.IsAlive(c))
                    continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc._gameObject = copy;
                var b = c as Behaviour;
                if (b != null)
                    ((Behaviour)cc)._enabled = b._enabled;
                copy._components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st._children)
                CopyTree(child.gameObject, ct, map);
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            var so = copy as ScriptableObject;
            if (so != null)
                so.Enable();
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serialized.Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        // Serialized data is copied; references to engine objects are kept, or remapped when inside the copy.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object mapped;
            if (value is Object)
                return map.TryGetValue(value, out mapped) ? mapped : value;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || value is Delegate)
                return value;
            // Only classes reach here, since struct copies are never entered in the map. So two
            // fields sharing one plain object still share one copy, and cycles end. Unity
            // serializes such objects inline, so it gives each field its own copy, and it copies
            // only classes marked [Serializable], which this path does not check.
            if (!t.IsValueType && map.TryGetValue(value, out mapped))
                return mapped;
            var array = value as Array;
            if (array != null)
            {
                Array a = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = a;
                for (int i = 0; i < array.Length; i++)
                    a.SetValue(CopyValue(array.GetValue(i), map), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map));
                return list;
            }
            // A System reference type other than an array or List, such as a Dictionary, is shared
            // with the original here. Unity does not serialize such fields, so its clone keeps
            // whatever the field initializer gives.
            if (!t.IsValueType && (t.Namespace ?? "").StartsWith("System"))
                return value;
            // A struct or a plain class: fresh instance (constructor state), then its serialized fields.
            object copy = !t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : _memberwiseClone.Invoke(value, null);
            if (!t.IsValueType)
                map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
