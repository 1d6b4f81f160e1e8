// Stand-in for Unity's player loop (Unity is not on this machine): the host drives frames at a fixed step of
// game time; messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy...) are
// called by reflection in Unity's order; coroutines, end-of-frame Destroy and level loads happen here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static float FrameStep = 1f / 60f;

        // Unity logs an exception thrown by a message and goes on; set this to rethrow it instead.
        public static bool RethrowExceptions;

        public static event Action FixedUpdateHooks;
        public static event Action UpdateHooks;

        // Every MonoBehaviour on a scene object, in the order they were added.
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Object> _pendingDestroy = new List<Object>();

        public static bool InFrame { get; private set; }

        public static void RunFrame()
        {
            InFrame = true;
            try
            {
                Time.Advance(FrameStep);
                RunStarts();

                // FixedUpdate messages and FixedUpdateHooks run exactly once per frame here,
                // whatever Time.fixedDeltaTime is. Unity instead runs its fixed step as many times
                // as whole fixed intervals fit into the elapsed time, which can be none or several
                // in one frame.
                Send("FixedUpdate");
                FixedUpdateHooks?.Invoke();

                RunStarts();
                Send("Update");
                UpdateHooks?.Invoke();
                ResumeCoroutines();
                Send("LateUpdate");

                ProcessDestroys();
                Application.ProcessPendingLoad();
            }
            finally
            {
                Input.EndFrame();
                InFrame = false;
            }
        }

        // Runs frames until that much unscaled game time has passed.
        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            for (int i = 0; i < frames; i++)
                RunFrame();
        }

        // Sends a message to every live MonoBehaviour (e.g. "OnApplicationPause", true).
        public static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (Object.IsAlive(mb) && mb._onEnableSent)
                    Messages.Send(mb, message, arg);
            }
        }

        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void ApplicationQuit()
        {
            Broadcast("OnApplicationQuit");
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            if (RethrowExceptions)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._started && mb._onEnableSent && Object.IsAlive(mb))
                {
                    mb._started = true;
                    var routine = Messages.Call(mb, "Start") as IEnumerator;
                    if (routine != null && Object.IsAlive(mb))
                        mb.StartCoroutine(routine);
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._started && mb._onEnableSent && Object.IsAlive(mb))
                    Messages.Call(mb, message);
            }
        }

        static void ResumeCoroutines()
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._coroutines.Count == 0 || !Object.IsAlive(mb))
                    continue;
                foreach (Coroutine co in mb._coroutines.ToArray())
                    co.TryResume();
            }
        }

        // --- lifecycle ---

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null)
                return;
            _behaviours.Add(mb);
            Refresh(mb);
        }

        internal static void RefreshComponent(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb != null && mb._gameObject._inScene)
                Refresh(mb);
        }

        // Brings a subtree's scripts in line with its activity: Awake on first activation, OnEnable/OnDisable.
        internal static void RefreshTree(GameObject go)
        {
            if (!go._inScene || go._destroyed)
                return;
            foreach (Component c in go._components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                    Refresh(mb);
            }
            foreach (Transform child in go.transform._children.ToArray())
                RefreshTree(child.gameObject);
        }

        static void Refresh(MonoBehaviour mb)
        {
            if (mb._destroyed)
                return;
            if (!mb._awoken && mb._gameObject.activeInHierarchy)
            {
                mb._awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb._destroyed)
                return;
            bool active = mb._gameObject.activeInHierarchy;
            bool live = active && mb.enabled;
            if (live && !mb._onEnableSent)
            {
                mb._onEnableSent = true;
                Messages.Call(mb, "OnEnable");
            }
            else if (!live && mb._onEnableSent)
            {
                mb._onEnableSent = false;
                Messages.Call(mb, "OnDisable");
            }
            if (!active)
                mb.StopAllCoroutines();
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!_pendingDestroy.Contains(obj))
                _pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            foreach (Object obj in _pendingDestroy.ToArray())
            {
                _pendingDestroy.Remove(obj);
                if (!obj._destroyed)
                    DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            _pendingDestroy.Remove(obj);
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            var c = obj as Component;
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (c != null)
            {
                DestroyComponent(c);
                c._gameObject._components.Remove(c);
                return;
            }
            obj._destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb._onEnableSent)
                    {
                        mb._onEnableSent = false;
                        Messages.Call(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components.ToArray())
                    DestroyComponent(c);
                g._destroyed = true;
                _pendingDestroy.Remove(g);
                GameObject.Unregister(g);
            }
            go.transform.DetachFromParent();
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform._children)
                Collect(child.gameObject, tree);
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed)
                return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb._onEnableSent)
                {
                    mb._onEnableSent = false;
                    Messages.Call(mb, "OnDisable");
                }
                mb.StopAllCoroutines();
                if (mb._awoken)
                    Messages.Call(mb, "OnDestroy");
                _behaviours.Remove(mb);
            }
            _pendingDestroy.Remove(c);
            c._destroyed = true;
        }

        // Adds a freshly built (template-like) tree to the scene, then wakes it.
        internal static void JoinScene(GameObject root)
        {
            var tree = new List<GameObject>();
            Collect(root, tree);
            foreach (GameObject g in tree)
            {
                g.JoinScene();
                foreach (Component c in g._components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                        _behaviours.Add(mb);
                }
            }
            RefreshTree(root);
        }
    }

    // Finds and calls message methods (public or private, declared anywhere up the class chain) by reflection.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (_cache.TryGetValue((type, name), out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        if (found == null || m.GetParameters().Length == 0)
                            found = m;
                    }
                }
                if (found != null)
                    break;
            }
            _cache[(type, name)] = found;
            return found;
        }

        // Calls the method if the object has it; returns its result (exceptions are reported, not thrown).
        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return false;
            Invoke(target, m, arg);
            return true;
        }

        static object Invoke(object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? DefaultOf(ps[0].ParameterType) };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                PlayerLoop.Report(e);
                return null;
            }
        }

        static object DefaultOf(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
    }
}
