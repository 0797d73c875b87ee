internal static class BitCounter
{
    /// <summary>
    /// Counts the set bits by shifting right. If the mask converts to a negative int, the
    /// arithmetic shift keeps the sign bit set and the loop never ends.
    /// </summary>
    public static int CountSetBits(ChannelMask mask)
    {
        int bits = (int)mask;
        int count = 0;
        for (; bits != 0; bits >>= 1)
        {
            if ((bits & 1) != 0)
            {
                count++;
            }
        }
        return count;
    }
}
