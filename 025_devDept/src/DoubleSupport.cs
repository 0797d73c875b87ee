/// <summary>
/// Whether a double keeps its value when its eight bytes are reversed as raw bytes on this machine;
/// when not, the bytes go through ByteConverter.
/// </summary>
internal static class DoubleSupport
{
    public static readonly bool RawSwapKeepsValue = Check();

    private static bool Check()
    {
        byte[] bytes = System.BitConverter.GetBytes(1.5);
        double[] copy = new double[1];
        System.Buffer.BlockCopy(bytes, 0, copy, 0, 8);
        return copy[0] == 1.5;
    }
}
