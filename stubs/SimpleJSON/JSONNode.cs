// Stand-in for SimpleJSON.JSONNode (SimpleJSON library): base of the JSON tree, typed reads and JSON text output.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a parsed or built JSON tree. Reading a key that an object does not hold, or any key
    /// of a node that is not an object, gives null. The typed reads are lenient: a string holding a
    /// number reads as that number, anything else as 0.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
        }

        /// <summary>The node itself when it is an object, otherwise null.</summary>
        public JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        /// <summary>The node itself when it is an array, otherwise null.</summary>
        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>The values of an object or the items of an array; nothing for other nodes.</summary>
        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        /// <summary>The text of a string, number, bool or null; empty for objects and arrays.</summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual bool IsNumber
        {
            get { return false; }
        }

        internal virtual double AsDouble
        {
            get
            {
                double result;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
                    ? result
                    : 0.0;
            }
        }

        public int AsInt
        {
            get { return (int) AsDouble; }
        }

        public float AsFloat
        {
            get { return (float) AsDouble; }
        }

        public static implicit operator JSONNode(string value)
        {
            return value == null ? (JSONNode) new JSONNull() : new JSONString(value);
        }

        public static implicit operator JSONNode(int value)
        {
            return new JSONNumber(value);
        }

        public static implicit operator JSONNode(float value)
        {
            // Through the float's shortest text, so 0.1f is written as 0.1 rather than 0.100000001490116.
            return new JSONNumber(double.Parse(value.ToString("R", CultureInfo.InvariantCulture),
                NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public static implicit operator int(JSONNode node)
        {
            return node == null ? 0 : node.AsInt;
        }

        /// <summary>Compact JSON text that JSON.Parse reads back to an equal tree.</summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        internal abstract void WriteTo(StringBuilder builder);
    }
}
