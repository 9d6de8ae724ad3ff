// Stand-in for SimpleJSON.JSONBool (SimpleJSON library): a JSON true/false value.
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Value reads "true"/"false" here, unlike SimpleJSON's JSONBool, whose Value gives
    /// bool.ToString(): "True"/"False".
    /// </summary>
    public class JSONBool : JSONNode
    {
        private readonly bool _value;

        public JSONBool(bool value)
        {
            _value = value;
        }

        public override string Value
        {
            get { return _value ? "true" : "false"; }
        }

        internal override double AsDouble
        {
            get { return _value ? 1.0 : 0.0; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append(Value);
        }
    }
}
