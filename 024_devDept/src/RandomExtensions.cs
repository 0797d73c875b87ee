/*
 * Extension methods on System.Random that draw floats, doubles, 64-bit integers, vectors, colors,
 * sizes and time spans within given bounds. Float-based results use NextDouble weights passed to
 * MathHelpers.Lerp, with one independent draw per component. Integer results come from eight
 * random bytes or from Random.Next.
 */
using System;

/// <summary>
/// Provides a helpers methods to accomplish specific repeated operations.
/// </summary>
internal static class RandomExtensions
{
    /// <summary>
    /// NextDouble lies in [0, 1), so the weight never reaches 1. The double is narrowed to float
    /// before interpolating.
    /// </summary>
    public static float NextFloat(this Random random, float min, float max)
    {
        return MathHelpers.Lerp(min, max, (float)random.NextDouble());
    }

    public static double NextDoubleInRange(this Random random, double min, double max)
    {
        return MathHelpers.Lerp(min, max, random.NextDouble());
    }

    /// <summary>
    /// All eight bytes are random, so the result can be negative and can fall anywhere in the long
    /// range.
    /// </summary>
    public static long NextInt64(this Random random) {
        var buf = new byte[8];
        random.NextBytes(buf);
        return BitConverter.ToInt64(buf, 0);
    }

    /// <summary>
    /// The span max - min + 1 makes both ends inclusive. The signed remainder is made non-negative
    /// with Math.Abs and then shifted by min, e.g. min 10, max 12: span 3, remainder -2, abs 2,
    /// result 12.
    /// </summary>
    public static long NextInt64InRange(this Random random, long min, long max) {
        var buf = new byte[8];
        random.NextBytes(buf);
        var longRand = BitConverter.ToInt64(buf, 0);

        return Math.Abs(longRand % (max - min + 1)) + min;
    }

    /// <summary>
    /// Each component is drawn separately between the matching components of min and max, so the
    /// result lies in the box they span rather than on a line between them.
    /// </summary>
    public static Float4Block NextVector2(this Random random, Float4Block min, Float4Block max)
    {
        return new Float4Block(NextFloat(random, min.dje_zP8MFKSSY_ejd, max.dje_zP8MFKSSY_ejd), NextFloat(random, min.dje_z39QLZFY4_ejd, max.dje_z39QLZFY4_ejd));
    }

    public static FloatVector3 NextVector3(this Random random, FloatVector3 min, FloatVector3 max)
    {
        return new FloatVector3(
            NextFloat(random, min.dje_zP8MFKSSY_ejd, max.dje_zP8MFKSSY_ejd),
            NextFloat(random, min.dje_z39QLZFY4_ejd, max.dje_z39QLZFY4_ejd),
            NextFloat(random, min.dje_zJM9UTCX6_ejd, max.dje_zJM9UTCX6_ejd)
        );
    }

    public static FloatArrayBuffer NextVector4(this Random random, FloatArrayBuffer min, FloatArrayBuffer max)
    {
        return new FloatArrayBuffer(
            NextFloat(random, min.dje_zP8MFKSSY_ejd, max.dje_zP8MFKSSY_ejd),
            NextFloat(random, min.dje_z39QLZFY4_ejd, max.dje_z39QLZFY4_ejd),
            NextFloat(random, min.dje_zJM9UTCX6_ejd, max.dje_zJM9UTCX6_ejd),
            NextFloat(random, min.dje_z883H79R3_ejd, max.dje_z883H79R3_ejd)
        );
    }

    /// <summary>
    /// Alpha is fixed at 1 in this overload and the next one, and R, G and B each come from a
    /// separate draw.
    /// </summary>
    public static ayt NextColor(this Random random)
    {
        return new ayt(NextFloat(random, 0f, 1f), NextFloat(random, 0f, 1f), NextFloat(random, 0f, 1f), 1f);
    }

    public static ayt NextColor(this Random random, float min, float max)
    {
        return new ayt(NextFloat(random, min, max), NextFloat(random, min, max), NextFloat(random, min, max), 1f);
    }

    public static ayt NextColor(this Random random, float min, float max, float alpha)
    {
        return new ayt(NextFloat(random, min, max), NextFloat(random, min, max), NextFloat(random, min, max), alpha);
    }

    public static ayt NextColor(this Random random, float min, float max, float minAlpha, float maxAlpha)
    {
        return new ayt(NextFloat(random, min, max), NextFloat(random, min, max), NextFloat(random, min, max), NextFloat(random, minAlpha, maxAlpha));
    }

    /// <summary>
    /// Random.Next excludes its upper bound, so each dimension stays below max's value, and it
    /// throws when min's value is greater than max's.
    /// </summary>
    public static ars NextSize(this Random random, ars min, ars max) {
        return new ars(random.Next(min.piv, max.piv), random.Next(min.piw, max.piw));
    }

    /// <summary>
    /// Both bounds are inclusive at tick precision through NextInt64InRange.
    /// </summary>
    public static TimeSpan NextTimeSpan(this Random random, TimeSpan min, TimeSpan max) {
        return TimeSpan.FromTicks(NextInt64InRange(random, min.Ticks, max.Ticks));
    }
}
