// Stand-in for Unity's PlayerPrefs: typed keys in memory with Unity's defaults; Save writes them to EngineHost.prefsFile when the host names one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { _values[key] = value; }
        public static void SetFloat(string key, float value) { _values[key] = value; }
        public static void SetString(string key, string value) { _values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key) { return GetString(key, ""); }

        // A key missing, or kept with another type, reads as the default.
        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return _values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); }
        public static void DeleteAll() { _values.Clear(); }

        // The file holds one entry a key: [type, value] with type "int", "float" or "string".
        public static void Save()
        {
            string file = EngineHost.prefsFile;
            // With no file named by the host, Save keeps nothing, so values live only as long as
            // the process, unlike Unity, whose Save always writes to the platform's storage.
            if (string.IsNullOrEmpty(file)) return;
            var entries = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> pair in _values)
            {
                if (pair.Value is int) entries[pair.Key] = new[] { "int", ((int)pair.Value).ToString(CultureInfo.InvariantCulture) };
                else if (pair.Value is float) entries[pair.Key] = new[] { "float", ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) };
                else entries[pair.Key] = new[] { "string", (string)pair.Value };
            }
            File.WriteAllText(file, JsonSerializer.Serialize(entries));
        }

        // Called when the host names a file: its keys replace those in memory, if it exists.
        internal static void Load(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            var entries = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
            _values.Clear();
            if (entries == null) return;
            foreach (KeyValuePair<string, string[]> pair in entries)
            {
                string type = pair.Value[0], text = pair.Value[1];
                if (type == "int") _values[pair.Key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (type == "float") _values[pair.Key] = float.Parse(text, CultureInfo.InvariantCulture);
                else _values[pair.Key] = text;
            }
        }

        internal static void Clear()
        {
            _values.Clear();
        }
    }
}
