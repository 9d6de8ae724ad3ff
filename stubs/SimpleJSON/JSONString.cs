// Stand-in for SimpleJSON.JSONString (SimpleJSON library): a JSON string value.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        private readonly string _value;

        public JSONString(string value)
        {
            // A null argument is stored as an empty string in this stub, whereas SimpleJSON keeps
            // it as given.
            _value = value ?? string.Empty;
        }

        /// <summary>
        /// Value is read-only in this stub, while SimpleJSON's JSONString also lets it be set.
        /// </summary>
        public override string Value
        {
            get { return _value; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            WriteQuoted(builder, _value);
        }

        internal static void WriteQuoted(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int) c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
