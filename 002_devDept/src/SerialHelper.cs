/*
 * Builds and reads length-prefixed strings: the text's length, a fixed separator, then the text. A
 * leading integer is parsed back from such text.
 */
using System;

internal sealed class SerialHelper
{
    public SerialHelper()
    {
    }

    public static string EncodeLengthPrefix(string base16)
    {
        // Null or empty input returns an empty string rather than a zero prefix.
        if(String.IsNullOrEmpty(base16))
            return String.Empty;

        return base16.Length.ToString() + StringTable.Get(-908957961) + base16;
    }

    public static int ParseLeadingInt(string base16)
    {
        // Trailing dots are removed, and when the marker occurs, only text before the first ';' is
        // parsed; int.Parse throws on non-numeric text.
        base16 = base16.TrimEnd('.');

        if(base16.Contains(StringTable.Get(-908608172)))
            base16 = base16.Split(';')[0];

        return int.Parse(base16);
    }
}
