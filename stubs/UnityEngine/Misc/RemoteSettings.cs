// Stand-in for UnityEngine.RemoteSettings (Unity engine): a key/value store that is empty unless the player or a test fills it with the stand-in setters.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static event UpdatedEventHandler Updated;
        public static event Action BeforeFetchFromServer;
        public static event Action<bool, bool, int> Completed;

        static RemoteSettings()
        {
            EngineLoop.Resetting += () =>
            {
                s_Values.Clear();
                Updated = null;
                BeforeFetchFromServer = null;
                Completed = null;
            };
        }

        // ---- stand-in setters (no server exists) ----

        public static void SetValue(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            s_Values[key] = value;
        }

        public static void ClearValues() { s_Values.Clear(); }

        // ---- Unity API ----

        // Re-announces the current values, as a finished fetch does.
        public static void ForceUpdate()
        {
            if (BeforeFetchFromServer != null) BeforeFetchFromServer();
            if (Completed != null) Completed(false, s_Values.Count > 0, 200);
            if (Updated != null) Updated();
        }

        public static bool WasLastUpdatedFromServer() { return false; }

        public static bool HasKey(string key) { return key != null && s_Values.ContainsKey(key); }

        public static int GetCount() { return s_Values.Count; }

        public static string[] GetKeys() { return new List<string>(s_Values.Keys).ToArray(); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            if (key == null || !s_Values.TryGetValue(key, out v) || v == null) return defaultValue;
            try
            {
                return Convert.ToInt32(v, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static long GetLong(string key) { return GetLong(key, 0L); }

        public static long GetLong(string key, long defaultValue)
        {
            object v;
            if (key == null || !s_Values.TryGetValue(key, out v) || v == null) return defaultValue;
            try
            {
                return Convert.ToInt64(v, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            if (key == null || !s_Values.TryGetValue(key, out v) || v == null) return defaultValue;
            try
            {
                return Convert.ToSingle(v, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            if (key == null || !s_Values.TryGetValue(key, out v) || v == null) return defaultValue;
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static bool GetBool(string key) { return GetBool(key, false); }

        public static bool GetBool(string key, bool defaultValue)
        {
            object v;
            if (key == null || !s_Values.TryGetValue(key, out v) || v == null) return defaultValue;
            if (v is bool) return (bool)v;
            bool parsed;
            return bool.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), out parsed) ? parsed : defaultValue;
        }
    }
}
