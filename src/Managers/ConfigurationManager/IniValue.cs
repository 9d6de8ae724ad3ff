using System.Globalization;

namespace Game.Managers
{
    /// <summary>
    /// One value of an IniFile, kept as the trimmed text after '='.
    /// </summary>
    public class IniValue
    {
        private readonly string _value;

        public IniValue(string value)
        {
            _value = value;
        }

        public string GetString()
        {
            return _value;
        }

        /// <summary>
        /// Throws FormatException when the text is not a whole number, for example "" or "3.5".
        /// </summary>
        public int ToInt()
        {
            return int.Parse(_value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Leaves result at 0 and returns false when the text is not a whole number.
        /// </summary>
        public bool TryConvertInt(out int result)
        {
            return int.TryParse(_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
    }
}
