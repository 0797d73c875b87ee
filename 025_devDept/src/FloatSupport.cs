/// <summary>
/// Whether a float keeps its value when its four bytes are reversed as raw bytes on this machine;
/// when not, the bytes go through ByteConverter.
/// </summary>
internal static class FloatSupport
{
    public static readonly bool RawSwapKeepsValue = Check();

    private static bool Check()
    {
        byte[] bytes = System.BitConverter.GetBytes(1.5f);
        float[] copy = new float[1];
        System.Buffer.BlockCopy(bytes, 0, copy, 0, 4);
        return copy[0] == 1.5f;
    }
}
