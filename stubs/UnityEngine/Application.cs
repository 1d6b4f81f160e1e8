// Stand-in for UnityEngine.Application (Unity is not on this machine): scene loading through builders the
// host registers in build-index order, the loaded level, language and platform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        static int _pendingLoad = -1;

        public static string loadedLevelName { get; private set; } = "";
        public static bool isPlaying { get; set; } = true;
        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;

        // Raised after each load, with the scene's name and index (the host prints it).
        public static event Action<string, int> LevelLoaded;

        // --- host side ---

        // Adds a scene: its build index is the order of registration. build creates the scene's root objects.
        public static void RegisterScene(string name, Action build)
        {
            int i = _scenes.FindIndex(s => s.Key == name);
            if (i >= 0)
                _scenes[i] = new KeyValuePair<string, Action>(name, build);
            else
                _scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        // --- game side ---

        public static void LoadLevel(string name)
        {
            int i = _scenes.FindIndex(s => s.Key == name);
            if (i < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            LoadLevel(i);
        }

        // Inside a frame the load happens at the frame's end, as in Unity; outside one (host code) at once.
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= _scenes.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered.");
                return;
            }
            _pendingLoad = index;
            if (!PlayerLoop.InFrame)
                ProcessPendingLoad();
        }

        internal static void ProcessPendingLoad()
        {
            while (_pendingLoad >= 0)
            {
                int index = _pendingLoad;
                _pendingLoad = -1;
                foreach (GameObject go in GameObject.SceneObjects())
                {
                    if (go.transform.parent == null && !go._dontDestroyOnLoad && !go._destroyed)
                        PlayerLoop.DestroyNow(go);
                }
                loadedLevelName = _scenes[index].Key;
                Time.LevelLoaded();
                _scenes[index].Value?.Invoke();
                LevelLoaded?.Invoke(loadedLevelName, index);
                PlayerLoop.Broadcast("OnLevelWasLoaded", index);
            }
        }
    }

    // English, the language here, then those LanguageManager names.
    public enum SystemLanguage
    {
        English, Chinese, ChineseSimplified, ChineseTraditional, French, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Turkish
    }

    public static class Screen
    {
        public static int width { get; set; } = 1536;
        public static int height { get; set; } = 2048;
    }
}
