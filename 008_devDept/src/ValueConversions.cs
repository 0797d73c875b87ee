/*
 * Reads numbers through TokenReader, checks their ranges and throws FormatException for any value
 * out of range.
 */
using System;

internal static class ValueConversions
{
    public static long ToLongInRange(ByteReader a)
    {
        long c = TokenReader.ReadLong(a);
        // Accepts 0 through 9,999,999,999; any negative value or 10,000,000,000 throws.
        if (c < 0 || c >= 10000000000L)
            throw new FormatException(string.Format(ResourceStrings.GetString(984659280), c));
        return c;
    }

    public static int ToPortNumber(ByteReader a)
    {
        int b = TokenReader.ReadInt(a);
        // Both ends are inclusive: 0 and 65535 pass, while 65536 throws.
        if (b < 0 || b > 65535)
            throw new FormatException(ResourceStrings.GetString(984659219) + b.ToString() + ResourceStrings.GetString(984659253));
        return b;
    }

    public static string FormatRange(long a, long b)
    {
        return string.Format(ResourceStrings.GetString(984659418), a, b);
    }
}
