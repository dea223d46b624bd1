// Stand-in for Unity's engine (UnityEngine.PlayerPrefs): player preferences kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Typed key/value preferences, written to PlayerPrefs.json in the persistent data folder on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_folder;

        static Dictionary<string, object> Values
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (s_values != null && folder == s_folder) return s_values;
                s_folder = folder;
                s_values = new Dictionary<string, object>();
                string file = Path.Combine(folder, "PlayerPrefs.json");
                if (!File.Exists(file)) return s_values;
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            JsonProperty v = default;
                            foreach (JsonProperty x in p.Value.EnumerateObject()) v = x;
                            s_values[p.Name] = v.Name == "int" ? v.Value.GetInt32() : v.Name == "float" ? (object)v.Value.GetSingle() : v.Value.GetString();
                        }
                }
                catch (System.Exception e) { Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message); }
                return s_values;
            }
        }

        /// <summary>Writes the preferences to disk.</summary>
        public static void Save()
        {
            Dictionary<string, object> values = Values;
            using (FileStream fs = File.Create(Path.Combine(s_folder, "PlayerPrefs.json")))
            using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> p in values)
                {
                    w.WriteStartObject(p.Key);
                    if (p.Value is int i) w.WriteNumber("int", i);
                    else if (p.Value is float f) w.WriteNumber("float", f);
                    else w.WriteString("string", (string)p.Value);
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }

        static void Set(string key, object value) { Values[key] = value; Save(); }
        /// <summary>Stores an int.</summary>
        public static void SetInt(string key, int value) { Set(key, value); }
        /// <summary>Stores a float.</summary>
        public static void SetFloat(string key, float value) { Set(key, value); }
        /// <summary>Stores a string.</summary>
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        /// <summary>The int stored under the key, or defaultValue.</summary>
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        /// <summary>The float stored under the key, or defaultValue.</summary>
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        /// <summary>The string stored under the key, or defaultValue.</summary>
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        /// <summary>Is a value stored under the key?</summary>
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>Removes the key.</summary>
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        /// <summary>Removes every key.</summary>
        public static void DeleteAll() { Values.Clear(); Save(); }

        /// <summary>Forgets the cache, so the file is read again.</summary>
        internal static void ClearCache() { s_values = null; s_folder = null; }
    }
}
