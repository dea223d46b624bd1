// Stand-in for Unity's engine (UnityEngine.Resources): data files from the program's Resources folder, blank placeholders for art and prefabs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Loads assets by path: a TextAsset from a file under AppContext.BaseDirectory/Resources, else a blank placeholder of the asked type.</summary>
    public static class Resources
    {
        static readonly string[] s_extensions = { "", ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>The asset at this path: the data file as a TextAsset, else a blank placeholder prefab (GameObject).</summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>The asset of this type at this path (null for a TextAsset without file).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance;
            if (t == typeof(TextAsset) || t == typeof(Object))
            {
                if (s_cache.TryGetValue(path + "#text", out Object cached)) return cached;
                string file = FindFile(path);
                if (file != null) return s_cache[path + "#text"] = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                if (t == typeof(TextAsset)) return null;
            }
            if (t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (!s_cache.TryGetValue(path + "#prefab", out Object o))
                {
                    GameObject go = new GameObject(Name(path)) { m_asset = true, m_placeholder = true, m_scene = null };
                    s_cache[path + "#prefab"] = o = go;
                }
                GameObject prefab = (GameObject)o;
                return t == typeof(Object) || t == typeof(GameObject) ? prefab : t == typeof(Transform) ? prefab.transform : (Object)prefab.GetComponent(t);
            }
            string key = path + "#" + t.FullName;
            if (!s_cache.TryGetValue(key, out Object asset)) s_cache[key] = asset = t.IsAbstract ? null : Placeholders.BlankAsset(t, Name(path));
            return asset;
        }
        /// <summary>Generic Load.</summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>Every object of the type, inactive ones and loaded assets included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineLoop.FindObjects(type, true).ToArray(); }

        /// <summary>The loaded assets (not game objects nor components) of the type.</summary>
        internal static IEnumerable<Object> LoadedAssets(Type type)
        {
            foreach (Object o in s_cache.Values)
                if (o != null && type.IsInstanceOfType(o) && !(o is GameObject) && !(o is Component)) yield return o;
        }

        internal static void Clear() { s_cache.Clear(); }

        static string Name(string path) { return path.Substring(path.Replace('\\', '/').LastIndexOf('/') + 1); }

        /// <summary>The data file for a Resources path, with any of the text asset extensions, matched without regard to case.</summary>
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length && dir != null; i++)
            {
                bool last = i == parts.Length - 1;
                string found = null;
                if (!Directory.Exists(dir)) return null;
                foreach (string ext in last ? s_extensions : new[] { "" })
                {
                    string exact = Path.Combine(dir, parts[i] + ext);
                    if (last ? File.Exists(exact) : Directory.Exists(exact)) { found = exact; break; }
                    foreach (string e in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                        if (string.Equals(Path.GetFileName(e), parts[i] + ext, StringComparison.OrdinalIgnoreCase)) { found = e; break; }
                    if (found != null) break;
                }
                dir = found;
            }
            return dir;
        }
    }
}
