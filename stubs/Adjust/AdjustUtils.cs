// Stand-in for com.adjust.sdk.AdjustUtils (Adjust attribution SDK): payload keys and JSON helpers used by AdjustSessionSuccess.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

namespace com.adjust.sdk
{
    public static class AdjustUtils
    {
        public const string KeyAdid = "adid";
        public const string KeyMessage = "message";
        public const string KeyTimestamp = "timestamp";
        public const string KeyJsonResponse = "jsonResponse";

        /// <summary>The value under the key, or null when the map or the key is absent.</summary>
        public static string TryGetValue(Dictionary<string, string> dictionary, string key)
        {
            string value;
            return dictionary != null && key != null && dictionary.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>The text of the value under the key, or null when the node or the key is absent.</summary>
        public static string GetJsonString(JSONNode node, string key)
        {
            var value = node == null ? null : node[key];
            return value == null ? null : value.Value;
        }

        /// <summary>
        /// Copies the object into the dictionary: nested objects become Dictionary&lt;string, object&gt;,
        /// arrays List&lt;object&gt;, strings string, numbers double, booleans bool, null null.
        /// </summary>
        public static void WriteJsonResponseDictionary(JSONObject jsonObject, Dictionary<string, object> output)
        {
            if (jsonObject == null)
            {
                throw new ArgumentNullException(nameof(jsonObject));
            }

            foreach (var key in jsonObject.Keys)
            {
                output[key] = ToObject(jsonObject[key]);
            }
        }

        /// <summary>Compact JSON text of the dictionary, or null for a null dictionary.</summary>
        public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
        {
            return dictionary == null ? null : ToNode(dictionary).ToString();
        }

        private static object ToObject(JSONNode node)
        {
            if (node is JSONObject)
            {
                var nested = new Dictionary<string, object>();
                WriteJsonResponseDictionary((JSONObject) node, nested);
                return nested;
            }

            if (node is JSONArray)
            {
                var list = new List<object>();
                foreach (var child in node.Children)
                {
                    list.Add(ToObject(child));
                }

                return list;
            }

            if (node is JSONNumber)
            {
                return node.AsDouble;
            }

            if (node is JSONBool)
            {
                return node.Value == "true";
            }

            if (node == null || node is JSONNull)
            {
                return null;
            }

            return node.Value;
        }

        private static JSONNode ToNode(object value)
        {
            if (value == null)
            {
                return new JSONNull();
            }

            if (value is string)
            {
                return new JSONString((string) value);
            }

            if (value is bool)
            {
                return new JSONBool((bool) value);
            }

            if (value is IDictionary<string, object>)
            {
                var result = new JSONObject();
                foreach (var pair in (IDictionary<string, object>) value)
                {
                    result.Add(pair.Key, ToNode(pair.Value));
                }

                return result;
            }

            if (value is IEnumerable)
            {
                var result = new JSONArray();
                foreach (var item in (IEnumerable) value)
                {
                    result.Add(ToNode(item));
                }

                return result;
            }

            if (value.GetType().IsPrimitive && !(value is char) || value is decimal)
            {
                return new JSONNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }

            return new JSONString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
