/*
 * Converts between Rec. 709 signal values and linear light, each direction switching from a linear
 * segment to a power segment at a threshold.
 */
using System.Runtime.CompilerServices;

internal static class Rec709Curve
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float DecodeRec709(float a)
    {
        // 0.081 is 4.5 × 0.018, so decoding switches segments exactly where encoding does.
        if (a >= 0.081f)
            return MathUtil.Pow((a + 0.099f) / 1.099f, 2.2222222222222223f);
        else
            return a / 4.5f;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float EncodeRec709(float a)
    {
        if (a >= 0.018f)
        {
            return 1.099f * MathUtil.Pow(a, 0.450f) - 0.099f;
        }
        else
        {
            return a * 4.5f;
        }
    }
}
