// Stand-in for SimpleJSON.JSONNumber (SimpleJSON library): a JSON number value (held as a double).
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNumber : JSONNode
    {
        private readonly double _value;

        public JSONNumber(double value)
        {
            _value = value;
        }

        public override bool IsNumber
        {
            get { return true; }
        }

        internal override double AsDouble
        {
            get { return _value; }
        }

        public override string Value
        {
            get { return Format(_value); }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            // JSON has no NaN or infinity.
            builder.Append(double.IsNaN(_value) || double.IsInfinity(_value) ? "null" : Format(_value));
        }

        private static string Format(double value)
        {
            if (Math.Floor(value) == value && Math.Abs(value) < 1e15)
            {
                return ((long) value).ToString(CultureInfo.InvariantCulture);
            }

            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
