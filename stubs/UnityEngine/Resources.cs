// Stand-in for Unity's UnityEngine.Resources and TextAsset: assets the host registers by path
// (Host.RegisterResource), and files under any "Resources" folder below Application.dataPath
// (text files as TextAsset, .png as Texture2D), by path relative to that folder without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, KeyValuePair<DateTime, Object>> fileCache = new Dictionary<string, KeyValuePair<DateTime, Object>>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            return All(systemTypeInstance, key => Same(key, path)).FirstOrDefault();
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        // Every asset directly in the folder (not its subfolders).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Norm(path);
            return All(systemTypeInstance, key => Same(Dir(key), folder)).ToArray();
        }

        static string Norm(string p) { return (p ?? "").Replace('\\', '/').Trim('/'); }
        static string Dir(string p) { p = Norm(p); int i = p.LastIndexOf('/'); return i < 0 ? "" : p.Substring(0, i); }
        static bool Same(string a, string b) { return string.Equals(Norm(a), Norm(b), StringComparison.OrdinalIgnoreCase); }

        // The assets whose paths are wanted: registered ones first, then files (read only when wanted).
        static IEnumerable<Object> All(Type type, Func<string, bool> wanted)
        {
            foreach (var p in Host.resources.ToList())
                if (p.Value != null && type.IsInstanceOfType(p.Value) && wanted(p.Key)) yield return p.Value;
            string root = Application.dataPath;
            foreach (string dir in Directory.EnumerateDirectories(root, "Resources", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal))
                foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
                    if (!wanted(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length))) continue;
                    Object asset = LoadFile(file);
                    if (asset != null && type.IsInstanceOfType(asset)) yield return asset;
                }
        }

        // The same file gives the same asset until it changes.
        static Object LoadFile(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool text = textExtensions.Contains(ext);
            // Among image files only .png loads here, whereas Unity also imports other image
            // types, such as .jpg, as Texture2D.
            if (!text && ext != ".png") return null;
            DateTime stamp = File.GetLastWriteTimeUtc(file);
            KeyValuePair<DateTime, Object> cached;
            if (fileCache.TryGetValue(file, out cached) && cached.Key == stamp) return cached.Value;
            Object asset;
            if (text) asset = new TextAsset(File.ReadAllBytes(file));
            else { Texture2D t = new Texture2D(2, 2); if (!t.LoadImage(File.ReadAllBytes(file))) return null; asset = t; }
            asset.name = Path.GetFileNameWithoutExtension(file);
            fileCache[file] = new KeyValuePair<DateTime, Object>(stamp, asset);
            return asset;
        }

        internal static void ClearCache() { fileCache.Clear(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text
        {
            get
            {
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public static partial class Host
    {
        internal static readonly List<KeyValuePair<string, Object>> resources = new List<KeyValuePair<string, Object>>();

        // Registers an asset (a prefab, an icon, ...) as if it lay at Resources/<path>; the same path and
        // type registered again replaces the earlier asset.
        public static void RegisterResource(string path, Object asset)
        {
            if (ReferenceEquals(asset, null)) throw new ArgumentNullException("asset");
            if (asset is GameObject g && g.transform.parent == null && !g.isPrefab) MarkPrefab(g); // an asset is outside the scene
            resources.RemoveAll(p => p.Key == path && p.Value != null && p.Value.GetType() == asset.GetType());
            resources.Add(new KeyValuePair<string, Object>(path, asset));
        }

        static void ResetResources() { resources.Clear(); Resources.ClearCache(); }
    }
}
