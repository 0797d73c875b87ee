/*
 * Tests whether value begins exactly at fromIndex in source. A negative index throws, and a null
 * source matches only a null value at index 0.
 */
using System;

internal static class StringExtensions
{
    public static bool StartsWithAt(this string source, string value, int fromIndex)
    {
        if (fromIndex < 0)
        {
            throw new ArgumentOutOfRangeException("fromIndex", string.Format("The start index {0} should be >= 0", fromIndex));
        }

        if (source == null)
        {
            if (value == null && fromIndex == 0)
            {
                return true;
            }

            return false;
        }

        // An index at or past the end gives false, even for an empty value.
        if (fromIndex > source.Length - 1)
        {
            return false;
        }

        return source.Substring(fromIndex).StartsWith(value);
    }
}
