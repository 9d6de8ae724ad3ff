using System;
using System.Collections.Generic;

namespace Game.Managers
{
    /// <summary>
    /// The key/value pairs under one "[name]" header of an IniFile.
    /// </summary>
    public class IniSection
    {
        private readonly Dictionary<string, IniValue> _values =
            new Dictionary<string, IniValue>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A missing key gives an empty value; check ContainsKey to tell the two apart.
        /// </summary>
        public IniValue this[string key]
        {
            get
            {
                IniValue result;
                return _values.TryGetValue(key, out result) ? result : new IniValue(string.Empty);
            }
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        internal void Set(string key, string value)
        {
            _values[key] = new IniValue(value);
        }
    }
}
