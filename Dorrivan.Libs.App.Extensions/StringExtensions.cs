using System;
using System.Linq;

namespace Dorrivan.Libs.App.Extensions
{
    /// <summary>
    /// Contains extension methods for System.String.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Checks whether a text that might contain a search filter contains any of the strings to match against.
        /// </summary>
        /// <param name="filterText">The text to work on.</param>
        /// <param name="stringsToMatch">An array of the strings to match with the filter.</param>
        /// <returns>True if the text is empty or a match is found. False if no match found.</returns>
        public static bool MatchesAny(this string filterText, params string[] stringsToMatch)
        {
            if (filterText == null)
            {
                throw new ArgumentNullException(nameof(filterText));
            }

            // An empty filter matches everything, so an empty search box shows all items.
            if (filterText == string.Empty)
            {
                return true;
            }

            // Null entries are skipped, so a list holding only nulls never matches a non-empty
            // filter.
            return stringsToMatch.Where(IsNotNull).Any(str => str.ContainsCaseInsensitive(filterText));
        }

        /// <summary>
        /// Checks whether a string contains another string.
        /// </summary>
        /// <param name="s">A string.</param>
        /// <param name="containedString">The string that might be contained or not.</param>
        /// <returns>True if the second string is contained in the first.</returns>
        public static bool ContainsCaseInsensitive(this string s, string containedString)
        {
            // Ordinal comparison ignores case without culture rules; an empty containedString
            // always matches.
            return s.IndexOf(containedString, StringComparison.OrdinalIgnoreCase) > -1;
        }

        private static bool IsNotNull(string arg)
        {
            return arg != null;
        }
    }
}
