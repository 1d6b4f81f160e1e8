// Stand-in for UnityEngine.GameObject (Unity is not on this machine): components, activation, tags, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every GameObject living in the scene (not prefab templates), in creation order.
        static readonly List<GameObject> _scene = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _dontDestroyOnLoad;
        Transform _transform;

        public string tag { get; set; }

        public GameObject(string name) : this(name, true)
        {
        }

        // inScene false makes a prefab template: never run by the loop, found by no search.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            tag = "Untagged";
            _inScene = inScene;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (inScene)
                _scene.Add(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                        return false;
                }
                return true;
            }
        }

        // Old (Unity 4) shortcuts.
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            _activeSelf = value;
            PlayerLoop.RefreshTree(this);
        }

        internal static List<GameObject> SceneObjects()
        {
            var live = new List<GameObject>();
            foreach (GameObject go in _scene)
            {
                if (!go._destroyed)
                    live.Add(go);
            }
            return live;
        }

        internal static void Unregister(GameObject go)
        {
            _scene.Remove(go);
        }

        internal void JoinScene()
        {
            _inScene = true;
            _scene.Add(this);
        }

        // Replaces the plain Transform by a RectTransform (Unity does this when a UI component is added).
        internal RectTransform MakeRectTransform()
        {
            var rt = _transform as RectTransform;
            if (rt != null)
                return rt;
            rt = new RectTransform();
            rt._gameObject = this;
            rt.TakeOver(_transform);
            _components[_components.IndexOf(_transform)] = rt;
            _transform = rt;
            return rt;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return _transform;
            if (componentType == typeof(RectTransform))
                return MakeRectTransform();
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type required = ((RequireComponent)attr).type;
                if (GetComponent(required) == null)
                    AddComponent(required);
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (_inScene)
                PlayerLoop.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (IsAlive(c) && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component[] GetComponents(Type type)
        {
            var found = new List<Component>();
            foreach (Component c in _components)
            {
                if (IsAlive(c) && type.IsInstanceOfType(c))
                    found.Add(c);
            }
            return found.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Cast<T>(GetComponents(typeof(T)));
        }

        public Component GetComponentInChildren(Type type)
        {
            Component[] all = GetComponentsInChildren(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            Component c = GetComponentInChildren(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        // Depth first, this object first; inactive objects are skipped unless includeInactive.
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            CollectInChildren(this, type, includeInactive, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go._transform._children)
                CollectInChildren(child._gameObject, type, includeInactive, found);
        }

        internal static T[] Cast<T>(Component[] all)
        {
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
                result[i] = (T)(object)all[i];
            return result;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        // Calls the method on every MonoBehaviour of this object (disabled ones too), as Unity does.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour && IsAlive(c) && Messages.Send(c, methodName, value))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A name containing '/' is matched here as one whole name, unlike Unity, which walks such
        /// a name as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined simply gives null in this stub, unlike Unity, which throws
        /// when asked for a tag missing from its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
