/*
 * Extension methods for removing whitespace and for ordinal, case-insensitive equality.
 */
using System;
using System.Linq;

namespace VelvoLio.Common
{
    public static class StringUtility
    {
        /// <summary>
        /// Drops every char that Char.IsWhiteSpace matches, including tabs and newlines, e.g. " a
        /// b\n" becomes "ab"; a null input throws.
        /// </summary>
        public static string  RemoveWhitespace(this string input)
        {
            return new string(input
                .ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }

        /// <summary>
        /// Two nulls compare equal; null against any string does not.
        /// </summary>
        public static bool EqualsIngnoreCase(this string firstString, string secondString)
        {
            return String.Equals(firstString, secondString, StringComparison.OrdinalIgnoreCase);
        }
    }
}
