/*
 * Regex helpers that match a case-insensitive pattern over text, with '.' also matching newlines.
 */
using System;
using System.Text.RegularExpressions;


namespace Galsabex.Utils.CSSParser
{
    public static class Util
    {
        /// <summary>
        /// Any exception, such as one from an invalid pattern, is swallowed and null returned, so
        /// callers must check for null.
        /// </summary>
        public static MatchCollection GetMatches(string fileText, string pattern)
        {
            MatchCollection matches = null;
            try
            {
                matches = GetMatchesFromString(fileText, pattern);
            }
            catch (Exception)
            {
            }
            return matches;
        }

        public static MatchCollection GetMatchesFromString(String input, string pattern)
        {
            Regex rx = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return rx.Matches(input);
        }
    }
}
