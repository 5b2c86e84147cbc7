// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Kept in PlayerPrefs.json under Application.persistentDataPath; every change is written through,
// so values last from one run to the next. Loaded on first use and on PlayerLoop.Reset().
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps int, float and string values in one dictionary, which Load fills on first access; in
    /// the file, each entry is an object whose single key names its type. Every set, every delete
    /// of an existing key, and DeleteAll calls Save, which rewrites the whole file, unlike Unity,
    /// which writes preferences to disk only on Save or when the application quits.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly JsonSerializerOptions s_Indented = new JsonSerializerOptions { WriteIndented = true };
        private static Dictionary<string, object> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        // Each entry is {"i": int}, {"f": float} or {"s": string}.
        internal static void Load()
        {
            values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        JsonElement v;
                        if (p.Value.TryGetProperty("i", out v)) values[p.Name] = v.GetInt32();
                        else if (p.Value.TryGetProperty("f", out v)) values[p.Name] = v.GetSingle();
                        else if (p.Value.TryGetProperty("s", out v)) values[p.Name] = v.GetString();
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
            }
        }

        public static void Save()
        {
            var o = new Dictionary<string, Dictionary<string, object>>();
            foreach (var kv in Values)
            {
                string tag = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                o[kv.Key] = new Dictionary<string, object> { { tag, kv.Value } };
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(o, s_Indented));
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
