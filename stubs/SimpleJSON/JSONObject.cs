// Stand-in for SimpleJSON.JSONObject (SimpleJSON library): a JSON object keeping its keys in insertion order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Keys keep the order they were first added in. Adding a key that is already there replaces
    /// its value in place (so a parsed object with a repeated key keeps the last value, once).
    /// </summary>
    public class JSONObject : JSONNode, IEnumerable
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, JSONNode> _values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode value;
                return key != null && _values.TryGetValue(key, out value) ? value : null;
            }
        }

        public IEnumerable<string> Keys
        {
            get { return _keys.ToArray(); }
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (var key in _keys.ToArray())
                {
                    yield return _values[key];
                }
            }
        }

        public void Add(string key, JSONNode item)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (!_values.ContainsKey(key))
            {
                _keys.Add(key);
            }

            _values[key] = item ?? new JSONNull();
        }

        /// <summary>Enumerates the key/value pairs in key order (also what makes collection initializers work).</summary>
        public IEnumerator GetEnumerator()
        {
            foreach (var key in _keys.ToArray())
            {
                yield return new KeyValuePair<string, JSONNode>(key, _values[key]);
            }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            for (var i = 0; i < _keys.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }

                JSONString.WriteQuoted(builder, _keys[i]);
                builder.Append(':');
                _values[_keys[i]].WriteTo(builder);
            }
            builder.Append('}');
        }
    }
}
