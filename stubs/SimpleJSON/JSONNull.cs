// Stand-in for SimpleJSON.JSONNull (SimpleJSON library): the JSON null value.
using System.Text;

namespace SimpleJSON
{
    public class JSONNull : JSONNode
    {
        public override string Value
        {
            get { return "null"; }
        }

        internal override double AsDouble
        {
            get { return 0.0; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append("null");
        }
    }
}
