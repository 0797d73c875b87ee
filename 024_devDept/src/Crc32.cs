using System.Collections.Generic;

/// <summary>
/// Table-driven CRC-32 using the reflected polynomial 0xEDB88320, one table lookup per input byte.
/// </summary>
internal static class Crc32
{
    private static readonly uint[] Table;

    static Crc32()
    {
        Table = new uint[256];
        for (uint i = 0u; i < 256u; i++)
        {
            uint num = i;
            for (int j = 0; j < 8; j++)
            {
                // Shift right one bit, folding in the polynomial only when the bit shifted out was
                // 1.
                num = ((((num & 1u) != 0) ? 1u : 0u) == 0) ? (num >> 1) : ((num >> 1) ^ 0xEDB88320u);
            }

            Table[(int)i] = num;
        }
    }

    public static uint Compute(byte[] data)
    {
        // Starts from all ones and inverts at the end, so empty input yields 0.
        uint num = uint.MaxValue;
        foreach (byte b in data)
        {
            uint num2 = (num ^ b) & 0xFFu;
            num = (num >> 8) ^ Table[(int)num2];
        }

        return num ^ 0xFFFFFFFFu;
    }

    public static uint Compute(List<byte> data)
    {
        uint num = uint.MaxValue;
        foreach (byte item in data)
        {
            uint num2 = (num ^ item) & 0xFFu;
            num = (num >> 8) ^ Table[(int)num2];
        }

        return num ^ 0xFFFFFFFFu;
    }

    /// <summary>
    /// Equals Compute over first followed by second, without allocating the joined array.
    /// </summary>
    public static uint Compute(byte[] first, byte[] second)
    {
        uint num = uint.MaxValue;
        foreach (byte b in first)
        {
            uint num2 = (num ^ b) & 0xFFu;
            num = (num >> 8) ^ Table[(int)num2];
        }

        foreach (byte b2 in second)
        {
            uint num3 = (num ^ b2) & 0xFFu;
            num = (num >> 8) ^ Table[(int)num3];
        }

        return num ^ 0xFFFFFFFFu;
    }
}
