// Stand-in for UnityEngine.Resources (Unity is not on this machine): loads assets from JSON and text files
// under RootPath (default: the nearest Assets/Data/Resources above the working or program directory).
//
// Load(path) looks for RootPath/path + .json, .txt or .xml (path without extension; letter case is forgiven).
//
// TextAsset: any such file, when TextAsset is asked for (or the JSON is neither an asset nor a prefab).
//
// ScriptableObject asset: path.json holding an object with "class" (the C# class name; "class", not "type",
// because some assets have a field named type) and then one key per serialized field:
//     { "class": "MapCardSpec", "type": "Movement", "title": "Full Sail", "moves": 3,
//       "tint": { "r": 1, "g": 0.5, "b": 0, "a": 1 }, "icon": "Cards/full_sail", "next": ["Cards/A", "Cards/B"] }
//   Fields: public ones and [SerializeField] privates, inherited ones included (a public settable property
//   of that name is used when there is no field). Enums by name ("A, B" for flags); structs (Vector3, Color,
//   Coord...) as objects of their fields, or as an array of them in declaration order ([1, 2, 0]; a Color's
//   "a" defaults to 1); arrays and List<T> element by element; a nested plain class as an object of its
//   fields ("class" may name a subclass). A field of a UnityEngine.Object type holds the resource path of that
//   asset (the same path loads the same object); art types (Sprite, AudioClip, Font, Material) need no file:
//   a blank placeholder named after the path's last part. The asset's name is its file name; OnEnable runs once its fields are set.
//
// Prefab: path.json holding { "prefab": NODE } (and no "class"), where NODE is
//     { "name": "Tile",                 (a child's name; the root defaults to the file name)
//       "active": true, "tag": "Untagged",            (all optional)
//       "localPosition": {"x":0,"y":0,"z":0}, "localEulerAngles": {...},   (optional)
//       "components": [ { "class": "BattleTile", "fields": { ... } } ],
//       "children": [ NODE, ... ] }
//   "fields" follow the asset rules above, plus: a string "#" refers to the prefab's root, "#Child/Grandchild"
//   to an object inside the prefab; the field's type picks the GameObject, its Transform or the component of
//   that type on it; "#Child:Image" picks the component by class name (for fields typed Object, e.g. a
//   UnityEvent call's target). "#..." works inside nested objects too (a Button's onClick calls).
//   A component of class "RectTransform" turns the node's Transform into one; its "fields" may set the
//   properties anchoredPosition, sizeDelta, pivot. A component a [RequireComponent]
//   already added (e.g. ParticleSystemRenderer) is filled rather than added twice.
//   Loading gives a template that is not in the scene (no Awake, no Update);
//   Instantiate makes a live copy. A component field typed as a Component class loads the prefab at that
//   path and takes that component from its root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] Extensions = { ".json", ".txt", ".xml" };
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> _texts = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();
        static string _root;

        public static string RootPath
        {
            get { return _root ?? (_root = FindDefaultRoot()); }
            set
            {
                _root = value;
                ClearCache();
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            path = (path ?? "").Replace('\\', '/').Trim('/');
            if (IsArtType(type))
                return Placeholder(path, type);
            if (type == typeof(TextAsset))
                return LoadText(path);
            Object asset = LoadAsset(path, type);
            if (asset == null && type.IsAssignableFrom(typeof(TextAsset)))
                return LoadText(path);
            var go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        internal static void ClearCache()
        {
            _assets.Clear();
            _texts.Clear();
            _placeholders.Clear();
        }

        static bool IsArtType(Type type)
        {
            return type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Font)
                || type == typeof(Material);
        }

        static string FileName(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + "|" + path;
            Object o;
            if (!_placeholders.TryGetValue(key, out o))
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = FileName(path);
                _placeholders[key] = o;
            }
            return o;
        }

        static Object LoadText(string path)
        {
            Object o;
            if (_texts.TryGetValue(path, out o))
                return o;
            string file = FindFile(path);
            if (file == null)
                return null;
            o = new TextAsset(File.ReadAllText(file)) { name = FileName(path) };
            _texts[path] = o;
            return o;
        }

        // A ScriptableObject asset or a prefab template from path.json; null if the file is neither.
        static Object LoadAsset(string path, Type type)
        {
            Object o;
            if (_assets.TryGetValue(path, out o))
                return o;
            string file = FindFile(path);
            if (file == null || !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                return null;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                    return null;
                JsonElement node, cls;
                if (!root.TryGetProperty("class", out cls) && root.TryGetProperty("prefab", out node) && node.ValueKind == JsonValueKind.Object)
                    return LoadPrefab(path, node);
                Type soType = null;
                if (cls.ValueKind == JsonValueKind.String)
                    soType = TypeFinder.Find(cls.GetString(), typeof(ScriptableObject));
                else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                    soType = type;
                if (soType == null)
                {
                    if (cls.ValueKind == JsonValueKind.String)
                        Debug.LogError("Resources: no ScriptableObject class '" + cls.GetString() + "' for " + path);
                    return null;
                }
                var so = (ScriptableObject)Activator.CreateInstance(soType, true);
                so.name = FileName(path);
                _assets[path] = so;
                var ctx = new Context(path, null);
                Fill(so, root, ctx, "class");
                so.Enable();
                return so;
            }
        }

        static GameObject LoadPrefab(string path, JsonElement node)
        {
            var ctx = new Context(path, null);
            GameObject root = BuildNode(node, null, FileName(path), ctx);
            ctx.Root = root;
            _assets[path] = root;
            foreach (KeyValuePair<Component, JsonElement> pair in ctx.Pending)
                Fill(pair.Key, pair.Value, ctx, null);
            return root;
        }

        // First pass: objects, transforms and empty components; fields wait until the whole tree exists.
        static GameObject BuildNode(JsonElement node, Transform parent, string defaultName, Context ctx)
        {
            JsonElement e;
            string name = node.TryGetProperty("name", out e) ? e.GetString() : defaultName;
            var go = new GameObject(name, false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (node.TryGetProperty("active", out e))
                go._activeSelf = e.GetBoolean();
            if (node.TryGetProperty("tag", out e))
                go.tag = e.GetString();
            var claimed = new HashSet<Component>();
            if (node.TryGetProperty("components", out e))
            {
                foreach (JsonElement ce in e.EnumerateArray())
                {
                    JsonElement cls;
                    if (!ce.TryGetProperty("class", out cls))
                    {
                        Debug.LogError("Resources: a component without \"class\" in " + ctx.Path);
                        continue;
                    }
                    Type t = TypeFinder.Find(cls.GetString(), typeof(Component));
                    if (t == null)
                    {
                        Debug.LogError("Resources: no component class '" + cls.GetString() + "' in " + ctx.Path);
                        continue;
                    }
                    Component c = null;
                    foreach (Component existing in go._components)
                    {
                        if ((existing.GetType() == t || (t == typeof(Transform) && existing is Transform)) && !claimed.Contains(existing))
                        {
                            c = existing;
                            break;
                        }
                    }
                    if (c == null)
                        c = go.AddComponent(t);
                    claimed.Add(c);
                    JsonElement fields;
                    if (ce.TryGetProperty("fields", out fields))
                        ctx.Pending.Add(new KeyValuePair<Component, JsonElement>(c, fields.Clone()));
                }
            }
            Transform tr = go.transform;
            if (node.TryGetProperty("localPosition", out e))
                tr.localPosition = (Vector3)ReadValue(e, typeof(Vector3), ctx);
            if (node.TryGetProperty("localEulerAngles", out e))
                tr.localEulerAngles = (Vector3)ReadValue(e, typeof(Vector3), ctx);
            if (node.TryGetProperty("children", out e))
            {
                foreach (JsonElement child in e.EnumerateArray())
                    BuildNode(child, go.transform, "GameObject", ctx);
            }
            return go;
        }

        // Sets target's members from a JSON object's keys.
        static void Fill(object target, JsonElement obj, Context ctx, string skipKey)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                if (p.Name == skipKey)
                    continue;
                MemberInfo m = FindMember(type, p.Name);
                if (m == null)
                {
                    Debug.LogError("Resources: " + type.Name + " has no field '" + p.Name + "' (" + ctx.Path + ")");
                    continue;
                }
                var f = m as FieldInfo;
                if (f != null)
                    f.SetValue(target, ReadValue(p.Value, f.FieldType, ctx));
                else
                    ((PropertyInfo)m).SetValue(target, ReadValue(p.Value, ((PropertyInfo)m).PropertyType, ctx));
            }
        }

        static readonly Dictionary<(Type, string), MemberInfo> _members = new Dictionary<(Type, string), MemberInfo>();

        static MemberInfo FindMember(Type type, string name)
        {
            MemberInfo found;
            if (_members.TryGetValue((type, name), out found))
                return found;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetField(name, all);
            if (found == null)
            {
                PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.SetMethod != null && p.SetMethod.IsPublic)
                    found = p;
            }
            _members[(type, name)] = found;
            return found;
        }

        static object ReadValue(JsonElement e, Type t, Context ctx)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
                return e.ValueKind == JsonValueKind.String ? Convert.ChangeType(e.GetString(), t, System.Globalization.CultureInfo.InvariantCulture) : Convert.ChangeType(e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t))
                return ResolveReference(e.GetString(), t, ctx);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                    a.SetValue(ReadValue(item, et, ctx), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(ReadValue(item, et, ctx));
                return list;
            }
            if (t == typeof(object))
                return e.ToString();
            JsonElement cls;
            Type concrete = t;
            if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("class", out cls))
                concrete = TypeFinder.Find(cls.GetString(), t) ?? t;
            // A colour left without "a" is opaque.
            // Like Unity's serializer, a class without a parameterless constructor is made without running one.
            object value = concrete == typeof(Color) ? new Color(0f, 0f, 0f, 1f) : concrete.IsValueType || concrete.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(concrete, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(concrete);
            if (e.ValueKind == JsonValueKind.Array)
            {
                // A struct written as [x, y, z]: its serialized fields in declaration order.
                FieldInfo[] fields = Serialized.Fields(concrete);
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    fields[i].SetValue(value, ReadValue(item, fields[i].FieldType, ctx));
                    i++;
                }
                return value;
            }
            Fill(value, e, ctx, "class");
            return value;
        }

        // "#path" inside the prefab being loaded, otherwise a resource path; "...:Class" picks a component.
        static Object ResolveReference(string text, Type t, Context ctx)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            string componentName = null;
            int colon = text.LastIndexOf(':');
            if (colon >= 0)
            {
                componentName = text.Substring(colon + 1);
                text = text.Substring(0, colon);
            }
            Object found;
            if (text.StartsWith("#"))
            {
                if (ctx.Root == null)
                {
                    Debug.LogError("Resources: '" + text + "' refers inside a prefab, but " + ctx.Path + " is not one");
                    return null;
                }
                string sub = text.Substring(1).Trim('/');
                Transform tr = sub.Length == 0 ? ctx.Root.transform : ctx.Root.transform.Find(sub);
                if (tr == null)
                {
                    Debug.LogError("Resources: no object '" + text + "' in prefab " + ctx.Path);
                    return null;
                }
                found = tr.gameObject;
            }
            else
            {
                Type loadAs = componentName != null ? typeof(GameObject) : t;
                found = Load(text, loadAs);
                if (found == null)
                {
                    Debug.LogError("Resources: '" + text + "' (" + t.Name + ") not found, referenced from " + ctx.Path);
                    return null;
                }
            }
            var go = found as GameObject;
            if (go != null)
            {
                if (componentName != null)
                {
                    Type ct = TypeFinder.Find(componentName, typeof(Component));
                    return ct == null ? null : go.GetComponent(ct);
                }
                if (t == typeof(GameObject) || t == typeof(Object))
                    return go;
                if (typeof(Component).IsAssignableFrom(t))
                {
                    Component c = go.GetComponent(t);
                    if (c == null)
                        Debug.LogError("Resources: '" + text + "' has no " + t.Name + " (" + ctx.Path + ")");
                    return c;
                }
            }
            return t.IsInstanceOfType(found) ? found : null;
        }

        sealed class Context
        {
            public readonly string Path;
            public GameObject Root;
            public readonly List<KeyValuePair<Component, JsonElement>> Pending = new List<KeyValuePair<Component, JsonElement>>();

            public Context(string path, GameObject root)
            {
                Path = path;
                Root = root;
            }
        }

        // The file for a resource path, forgiving letter case; null if there is none.
        static string FindFile(string path)
        {
            string dir = RootPath;
            if (dir == null || !Directory.Exists(dir))
                return null;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = FindEntry(Directory.GetDirectories(dir), parts[i]);
                if (dir == null)
                    return null;
            }
            string[] files = Directory.GetFiles(dir);
            foreach (string ext in Extensions)
            {
                string file = FindEntry(files, parts[parts.Length - 1] + ext);
                if (file != null)
                    return file;
            }
            return null;
        }

        static string FindEntry(string[] entries, string name)
        {
            string loose = null;
            foreach (string entry in entries)
            {
                string n = System.IO.Path.GetFileName(entry);
                if (n == name)
                    return entry;
                if (loose == null && string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                    loose = entry;
            }
            return loose;
        }

        static string FindDefaultRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (string dir = start; dir != null; dir = System.IO.Path.GetDirectoryName(dir))
                {
                    string candidate = System.IO.Path.Combine(dir, "Assets", "Data", "Resources");
                    if (Directory.Exists(candidate))
                        return candidate;
                }
            }
            return null;
        }
    }

    // Finds a class by simple or full name across the loaded assemblies (and those the program references).
    internal static class TypeFinder
    {
        static readonly Dictionary<(string, Type), Type> _cache = new Dictionary<(string, Type), Type>();
        static bool _loadedReferences;

        internal static Type Find(string name, Type baseType)
        {
            Type found;
            if (_cache.TryGetValue((name, baseType), out found))
                return found;
            found = Search(name, baseType);
            if (found == null && !_loadedReferences)
            {
                _loadedReferences = true;
                LoadReferencedAssemblies();
                found = Search(name, baseType);
            }
            if (found != null)
                _cache[(name, baseType)] = found;
            return found;
        }

        static Type Search(string name, Type baseType)
        {
            Type bySimpleName = null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, x => x != null);
                }
                foreach (Type t in types)
                {
                    if (t.IsAbstract || t.IsInterface || !baseType.IsAssignableFrom(t))
                        continue;
                    if (t.FullName == name)
                        return t;
                    // The game's own classes (global namespace) win over stand-ins with the same simple name.
                    if (t.Name == name && (bySimpleName == null || t.Namespace == null))
                        bySimpleName = t;
                }
            }
            return bySimpleName;
        }

        static void LoadReferencedAssemblies()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry == null)
                return;
            foreach (AssemblyName n in entry.GetReferencedAssemblies())
            {
                try
                {
                    Assembly.Load(n);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
