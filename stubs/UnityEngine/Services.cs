// Stand-in for UnityEngine's Debug, Application, PlayerPrefs and Resources (no rendering): the log goes
// to the console, PlayerPrefs live in a JSON file so they last between runs, and Resources returns what
// the host registered with Resources.Register.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message) => Write(string.Empty, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: ", message?.ToString() ?? "Null");
        public static void LogError(object message) => Write("Error: ", message?.ToString() ?? "Null");

        public static void LogException(Exception exception) =>
            Write("Error: ", $"{exception.GetType().Name}: {exception.Message}{Environment.NewLine}{exception.StackTrace}");

        /// <summary>
        /// In this stub the context is ignored; Unity ties the logged exception to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);

        private static void Write(string prefix, string message)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + message);
                Console.Out.Flush();
            }
        }
    }

    public static class Application
    {
        private static string s_DataPath;

        /// <summary>
        /// The game's data folder: set by the host, else $UNITY_DATA_PATH, else the current folder.
        /// </summary>
        public static string dataPath
        {
            get => s_DataPath ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Directory.GetCurrentDirectory();
            set => s_DataPath = value;
        }
    }

    /// <summary>
    /// Preferences kept in a JSON file: PlayerPrefs.FilePath if set, else $UNITY_PLAYERPREFS, else
    /// ".unity-playerprefs.json" in the user's home folder. Every change is written at once.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly object s_Lock = new object();
        private static string s_FilePath;
        private static Store s_Store;

        public static string FilePath
        {
            get => s_FilePath ?? Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ??
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-playerprefs.json");
            set
            {
                lock (s_Lock)
                {
                    s_FilePath = value;
                    s_Store = null;
                }
            }
        }

        private static Store Data
        {
            get
            {
                if (s_Store != null)
                    return s_Store;
                s_Store = new Store();
                try
                {
                    if (File.Exists(FilePath))
                        s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"PlayerPrefs file {FilePath} could not be read: {e.Message}");
                }
                return s_Store;
            }
        }

        private static void Change(Action<Store> change)
        {
            lock (s_Lock)
            {
                Store d = Data;
                change(d);
                Save();
            }
        }

        public static void SetInt(string key, int value) => Change(d =>
        {
            d.Floats.Remove(key);
            d.Strings.Remove(key);
            d.Ints[key] = value;
        });

        public static void SetFloat(string key, float value) => Change(d =>
        {
            d.Ints.Remove(key);
            d.Strings.Remove(key);
            d.Floats[key] = value;
        });

        public static void SetString(string key, string value) => Change(d =>
        {
            d.Ints.Remove(key);
            d.Floats.Remove(key);
            d.Strings[key] = value ?? string.Empty;
        });

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_Lock)
                return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (s_Lock)
                return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
                return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                try
                {
                    string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                    Directory.CreateDirectory(dir);
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"PlayerPrefs file {FilePath} could not be written: {e.Message}");
                }
            }
        }
    }

    /// <summary>
    /// Assets by path, as the host registered them. A registered GameObject becomes a prefab: it leaves
    /// the scene and is only copied by Instantiate.
    /// </summary>
    public static class Resources
    {
        private static readonly List<(string path, Object asset)> s_Assets = new List<(string, Object)>();

        private static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');

        public static void Register(string path, params Object[] assets)
        {
            foreach (Object asset in assets)
            {
                if (asset is GameObject go)
                    MakeAsset(go);
                if (asset.name.Length == 0)
                    asset.name = Path.GetFileName(Normalize(path));
                s_Assets.Add((Normalize(path), asset));
            }
        }

        private static void MakeAsset(GameObject go)
        {
            go.transform.Link(null);
            MarkAsset(go);
            PlayerLoop.s_Objects.RemoveAll(o => o.m_IsAsset);
            GameObject.RefreshActivation(go);
        }

        private static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            foreach (Transform child in go.transform.m_Children)
                MarkAsset(child.m_GameObject);
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string p = Normalize(path);
            foreach ((string path, Object asset) entry in s_Assets)
            {
                if (string.Equals(entry.path, p, StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(entry.asset))
                    return entry.asset;
            }
            return null;
        }

        /// <summary>Everything of type T registered at the path or below it, in registration order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string p = Normalize(path);
            List<T> list = new List<T>();
            foreach ((string path, Object asset) entry in s_Assets)
            {
                bool inside = p.Length == 0 || string.Equals(entry.path, p, StringComparison.OrdinalIgnoreCase) ||
                    entry.path.StartsWith(p + "/", StringComparison.OrdinalIgnoreCase);
                if (inside && entry.asset is T t)
                    list.Add(t);
            }
            return list.ToArray();
        }

    }
}
