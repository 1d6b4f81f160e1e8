// Stand-in for UnityEngine.PlayerPrefs (Unity is not on this machine): ints, floats and strings kept in a JSON
// file whose path the host sets (FilePath). Loaded lazily, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static string _filePath;
        static Store _store;

        // Setting it drops what is in memory; the file is read on the next access.
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                _store = null;
            }
        }

        static Store Data
        {
            get
            {
                if (_store == null)
                {
                    _store = new Store();
                    if (File.Exists(_filePath))
                        _store = JsonSerializer.Deserialize<Store>(File.ReadAllText(_filePath)) ?? new Store();
                }
                return _store;
            }
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(_filePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }

        // A key holds one type at a time, as in Unity.
        static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        /// <summary>
        /// Unlike Unity, which keeps changes in memory until Save is called or the application
        /// quits, each setter here, and DeleteKey and DeleteAll too, rewrites the whole file
        /// straight away.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Data.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.Strings[key] = value ?? "";
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Data.Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Data.Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Data.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            _store = new Store();
            Save();
        }
    }
}
