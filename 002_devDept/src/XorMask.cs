/// <summary>
/// XORs four or eight bytes of buffer, starting at offset, with the bytes of value, lowest byte
/// first, so 0x01020304 flips them by 04, 03, 02, 01. XorInt32Bounded stops at the end of the
/// buffer, while the other two throw IndexOutOfRangeException past it.
/// </summary>
internal static class XorMask
{
    public static void XorInt32(byte[] buffer, int offset, int value)
    {
        for (int i = 0; i < 4; i++)
        {
            buffer[offset++] ^= (byte)(value >> (i * 8));
        }
    }

    public static void XorInt32Bounded(byte[] buffer, int offset, int value)
    {
        for (int i = 0; i < 4; i++)
        {
            if (offset >= buffer.Length)
            {
                return;
            }

            buffer[offset++] ^= (byte)(value >> (i * 8));
        }
    }

    public static void XorInt64(byte[] buffer, int offset, long value)
    {
        for (int i = 0; i < 8; i++)
        {
            buffer[offset++] ^= (byte)(value >> (i * 8));
        }
    }
}
