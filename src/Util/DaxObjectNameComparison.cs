using System;
using System.Collections.Generic;

namespace Dax.Analyzer.Util
{
    public static class DaxObjectNameComparison
    {
        /// <summary>
        /// Implements string case comparer (using ordinal case-insensitive string comparison).
        /// </summary>
        public static IComparer<string> DefaultComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Specifies the culture, case, and sort rules to be used by certain overloads of the String.
        /// Compare(String, String) and String.Equals(Object) methods.
        /// </summary>
        public static StringComparison DefaultComparison = StringComparison.OrdinalIgnoreCase;

        public static bool EqualsI(this string value, string other)
        {
            // Two nulls count as equal. A null compared with a non-null string is never equal,
            // whichever side the null is on.
            if (value == null && other == null)
                return true;
            if (value == null)
                return false;
            return value.Equals(other, DefaultComparison);
        }
    }
}
