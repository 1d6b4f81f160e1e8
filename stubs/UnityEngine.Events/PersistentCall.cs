// Stand-in for the persistent (Inspector-set) calls of UnityEngine.Events' UnityEvent (Unity is not on this machine):
// a target object, a method name and an optional argument, filled from prefab JSON and invoked by reflection.
using System;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;

        // dynamicArg is the event's own argument (e.g. a Slider's value), used when no argument is set.
        public void Invoke(object dynamicArg, bool hasDynamicArg)
        {
            if (target == null || string.IsNullOrEmpty(method))
            {
                return;
            }
            if (!Call(target, method, argument, dynamicArg, hasDynamicArg))
            {
                Debug.LogError("UnityEvent: no method " + method + " on " + target.name + " (" + target.GetType().Name + ")");
            }
        }

        // Calls the named public method (or sets the named property) on obj; a GameObject target also
        // tries its components, in order. Returns false when nothing by that name takes the argument.
        public static bool Call(Object obj, string methodName, string argument, object dynamicArg = null, bool hasDynamicArg = false)
        {
            if (TryCall(obj, methodName, argument, dynamicArg, hasDynamicArg))
            {
                return true;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c != null && TryCall(c, methodName, argument, dynamicArg, hasDynamicArg))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        static bool TryCall(object obj, string methodName, string argument, object dynamicArg, bool hasDynamicArg)
        {
            Type type = obj.GetType();
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != methodName)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && argument == null)
                {
                    m.Invoke(obj, null);
                    return true;
                }
                if (ps.Length != 1)
                {
                    continue;
                }
                object value;
                if (argument != null)
                {
                    if (!TryConvert(argument, ps[0].ParameterType, out value))
                    {
                        continue;
                    }
                }
                else if (hasDynamicArg && (dynamicArg == null || ps[0].ParameterType.IsInstanceOfType(dynamicArg)))
                {
                    value = dynamicArg;
                }
                else
                {
                    continue;
                }
                m.Invoke(obj, new[] { value });
                return true;
            }
            PropertyInfo p = type.GetProperty(methodName, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.CanWrite)
            {
                object value = dynamicArg;
                if (argument != null ? TryConvert(argument, p.PropertyType, out value) : hasDynamicArg)
                {
                    p.SetValue(obj, value);
                    return true;
                }
            }
            return false;
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                }
                else if (type == typeof(bool) || type == typeof(int) || type == typeof(float) || type == typeof(double) || type == typeof(long))
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(object))
                {
                    value = text;
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
