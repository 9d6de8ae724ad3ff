/*
 * Matches whole strings against wildcard patterns, where ? stands for one character and * for any
 * run. Each pattern is converted to an anchored regular expression.
 */
using System.Text.RegularExpressions;

namespace Game.Helpers
{
    public class WildcardHelper
    {
        private static string WildCardToRegular(string value)
        {
            // Escaping first keeps other characters literal, so "a.b*" matches "a.bc" but not
            // "axbc".
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        public static bool WildcardMatch(string source, string pattern)
        {
            return Regex.IsMatch(source, WildCardToRegular(pattern));
        }
    }
}
