using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

internal static class ExtensionMethods
{
    /// <summary>
    /// Reads the first count bytes, starting at index 0, most significant byte first. For bytes
    /// 0x01 0x02 with count 2 this gives 258. With count above 4, the earlier bytes are shifted out
    /// and only the last four count. A list shorter than count throws.
    /// </summary>
    public static int ReadBigEndianInt(this IReadOnlyList<byte> bytes, int count)
    {
        int value = 0;

        for (int i = 0; i < count; i++)
        {
            value <<= 8;
            value |= bytes[i] & 255;
        }

        return value;
    }

    /// <summary>
    /// Keys that already exist in target are overwritten, so on a clash source wins. Keys that
    /// exist only in target are kept.
    /// </summary>
    public static void CopyFrom<TKey, TValue>(this Dictionary<TKey, TValue> target, IReadOnlyDictionary<TKey, TValue> source)
    {
        foreach (KeyValuePair<TKey, TValue> entry in source)
        {
            target[entry.Key] = entry.Value;
        }
    }
}
