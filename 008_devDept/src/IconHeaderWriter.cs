/*
 * Writes a fixed-layout header: four constant bytes, then the table count and three search values
 * derived from it, each as a big-endian 16-bit number.
 */
using System;

internal sealed class IconHeaderWriter : IStreamWriter
{
    private readonly byte tableCount;

    public IconHeaderWriter(byte a)
    {
        tableCount = a;
    }

    private static readonly byte[] VersionBytes = new byte[]
    {
        0, 1, 0, 0
    };

    public void Write(System.IO.Stream a)
    {
        a.Write(VersionBytes, 0, VersionBytes.Length);
        StreamWriteExtensions.WriteUInt16BigEndian(a, (ushort)tableCount);
        // Worked example for 10 tables: HighestPowerOfTwo gives 8, searchRange is 8 * 16 = 128,
        // entrySelector is log2(8) = 3, and rangeShift is 10 * 16 - 128 = 32.
        System.UInt16 powerOfTwo = HighestPowerOfTwo((int)tableCount);
        System.UInt16 searchRange = (System.UInt16)(powerOfTwo * 16);
        System.UInt16 entrySelector = (System.UInt16)System.Math.Log((double)powerOfTwo, 2.0);
        System.UInt16 rangeShift = (System.UInt16)((int)tableCount * 16 - (int)searchRange);
        StreamWriteExtensions.WriteUInt16BigEndian(a, searchRange);
        StreamWriteExtensions.WriteUInt16BigEndian(a, entrySelector);
        StreamWriteExtensions.WriteUInt16BigEndian(a, rangeShift);
    }

    /// <summary>
    /// Returns the largest power of two that is not above a. Because a comes from a byte it never
    /// exceeds 128. For 0 the loop breaks on its first step and 1 is returned.
    /// </summary>
    private static System.UInt16 HighestPowerOfTwo(System.Int32 a)
    {
        System.UInt16 power = 1;
        for (System.Int32 i = 0; i < 16; i++)
        {
            System.UInt16 candidate = (System.UInt16)(1 << i);
            if (candidate > a)
            {
                break;
            }
            power = candidate;
        }
        return power;
    }
}
