// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value store persisted as JSON in <persistentDataPath>/PlayerPrefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        // Values are int, float or string.
        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Load();
                return s_Values;
            }
        }

        private static void Load()
        {
            s_Values = new Dictionary<string, object>();
            string path = FilePath;
            s_LoadedFrom = path;
            if (!File.Exists(path)) return;
            try
            {
                JObject json = JObject.Parse(File.ReadAllText(path));
                foreach (KeyValuePair<string, JToken> pair in json)
                {
                    switch (pair.Value.Type)
                    {
                        case JTokenType.Integer: s_Values[pair.Key] = pair.Value.Value<int>(); break;
                        case JTokenType.Float: s_Values[pair.Key] = pair.Value.Value<float>(); break;
                        case JTokenType.String: s_Values[pair.Key] = pair.Value.Value<string>(); break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        // Drops the in-memory values (unsaved changes are lost), as a restart would.
        internal static void ClearCache()
        {
            s_Values = null;
            s_LoadedFrom = null;
        }

        public static void Save()
        {
            if (s_Values == null) return;
            var json = new JObject();
            foreach (KeyValuePair<string, object> pair in s_Values)
            {
                json[pair.Key] = JToken.FromObject(pair.Value);
            }
            string path = s_LoadedFrom ?? FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json.ToString());
        }

        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
    }
}
