// Part of the stand-in for the Unity engine: saved preferences, a dictionary kept in a JSON file
// (path from the environment variable GAME_PREFS, default game.prefs.json in the working folder).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PREFS");
                return string.IsNullOrEmpty(path) ? "game.prefs.json" : path;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                    Load();
                return s_values;
            }
        }

        /// <summary>
        /// Unity's PlayerPrefs has no Load and reads its stored preferences without a call. This
        /// one replaces every value held in memory with the file's, storing integers as int,
        /// decimals as float and anything else as text.
        /// </summary>
        public static void Load()
        {
            s_values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
                return;
            foreach (var pair in JObject.Parse(File.ReadAllText(FilePath)))
            {
                switch (pair.Value.Type)
                {
                    case JTokenType.Integer: s_values[pair.Key] = (int)pair.Value; break;
                    case JTokenType.Float: s_values[pair.Key] = (float)pair.Value; break;
                    default: s_values[pair.Key] = (string)pair.Value; break;
                }
            }
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }
}
