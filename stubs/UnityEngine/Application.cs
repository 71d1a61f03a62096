// Stand-in for Unity's UnityEngine.Application and PlayerPrefs: data folders under Host.DataRoot,
// LoadLevel handed to SceneManager, loadedLevelName the active scene, OpenURL logged; PlayerPrefs kept in memory.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get { return Folder("Data"); } }
        public static string persistentDataPath { get { return Folder("Persistent"); } }
        public static string temporaryCachePath { get { return Folder("Cache"); } }
        /// <summary>
        /// Fixed to false; Unity answers true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        // Follows Host.DataRoot, created on first use.
        static string Folder(string sub)
        {
            string path = Host.DataRoot + "/" + sub;
            Directory.CreateDirectory(path);
            return path;
        }

        public static string loadedLevelName { get { return Host.ActiveScene; } }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        // A key stored with another type answers the default, as in Unity.
        public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return prefs.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { prefs.Remove(key); }
        public static void DeleteAll() { prefs.Clear(); }
        /// <summary>
        /// Unity writes pending prefs to storage here; in this stub Save does nothing, and the
        /// values are gone when the process ends.
        /// </summary>
        public static void Save() { }
    }
}
