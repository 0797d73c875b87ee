/// <summary>
/// Reads a float or a double from bytes stored in the other byte order.
/// </summary>
internal static class ByteConverter
{
    public static float ToSingleSwapped(byte[] bytes, int index)
    {
        byte[] swapped = { bytes[index + 3], bytes[index + 2], bytes[index + 1], bytes[index] };
        return System.BitConverter.ToSingle(swapped, 0);
    }

    public static double ToDoubleSwapped(byte[] bytes, int index)
    {
        byte[] swapped = new byte[8];
        for (int i = 0; i < 8; i++)
            swapped[i] = bytes[index + 7 - i];
        return System.BitConverter.ToDouble(swapped, 0);
    }
}
