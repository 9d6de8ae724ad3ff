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

        // ---- Unity API ----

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
    }
}
