/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320, as in zlib and PNG) over byte
 * arrays or lists. The static constructor builds a 256-entry lookup table once, before any Compute
 * call. Each overload then folds one byte per step through that table. Worked example: empty input
 * gives 0xFFFFFFFF ^ 0xFFFFFFFF = 0.
 */
using System.Collections.Generic;

internal static class Crc32
{
    private static readonly uint[] Table;

    static Crc32()
    {
        Table = new uint[256];
        for (uint i = 0u; i < 256u; i++)
        {
            uint entry = i;
            for (int j = 0; j < 8; j++)
            {
                // Each of the eight steps shifts right one bit. When the dropped low bit was 1,
                // the shift is XORed with the polynomial.
                entry = ((((entry & 1u) != 0) ? 1u : 0u) == 0) ? (entry >> 1) : ((entry >> 1) ^ 0xEDB88320u);
            }

            Table[(int)i] = entry;
        }
    }

    public static uint Compute(byte[] data)
    {
        uint crc = uint.MaxValue;
        foreach (byte b in data)
        {
            // Uses the low byte of the running CRC XORed with the input byte to pick the table
            // entry.
            uint tableIndex = (crc ^ b) & 0xFFu;
            crc = (crc >> 8) ^ Table[(int)tableIndex];
        }

        return crc ^ 0xFFFFFFFFu;
    }

    public static uint Compute(List<byte> data)
    {
        uint crc = uint.MaxValue;
        foreach (byte item in data)
        {
            uint tableIndex = (crc ^ item) & 0xFFu;
            crc = (crc >> 8) ^ Table[(int)tableIndex];
        }

        return crc ^ 0xFFFFFFFFu;
    }

    /// <summary>
    /// Equals Compute on the concatenation of first then second, without building a combined
    /// buffer.
    /// </summary>
    public static uint Compute(byte[] first, byte[] second)
    {
        uint crc = uint.MaxValue;
        foreach (byte b in first)
        {
            uint tableIndex = (crc ^ b) & 0xFFu;
            crc = (crc >> 8) ^ Table[(int)tableIndex];
        }

        foreach (byte b2 in second)
        {
            uint tableIndex = (crc ^ b2) & 0xFFu;
            crc = (crc >> 8) ^ Table[(int)tableIndex];
        }

        return crc ^ 0xFFFFFFFFu;
    }
}
