/// <summary>
/// XORs an integer's bytes into a byte array, least significant byte first, starting at startIndex.
/// XorInt32 changes four bytes and XorInt64 eight, and both throw if the array is too short.
/// XorInt32Bounded stops at the end of the array instead: with startIndex at length - 2, only the
/// two lowest bytes are applied.
/// </summary>
internal static class XorHelpers
{
    public static void XorInt32(byte[] block, int startIndex, int value)
    {
        unchecked
        {
            block[startIndex++] ^= (byte)(value);
            block[startIndex++] ^= (byte)(value >> 8);
            block[startIndex++] ^= (byte)(value >> 16);
            block[startIndex++] ^= (byte)(value >> 24);
        }
    }

    public static void XorInt32Bounded(byte[] block, int startIndex, int value)
    {
        for (int counter = 0; counter < 4; counter++)
        {
            if (startIndex >= block.Length)
            {
                break;
            }

            unchecked
            {
                block[startIndex++] ^= (byte)(value >> (8 * counter));
            }
        }
    }

    public static void XorInt64(byte[] block, int startIndex, long value)
    {
        unchecked
        {
            for (int counter = 0; counter < 8; counter++)
            {
                block[startIndex++] ^= (byte)(value >> (8 * counter));
            }
        }
    }
}
