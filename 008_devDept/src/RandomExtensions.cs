/*
 * Extension methods on Random that produce values within given bounds. Floating-point and vector
 * results interpolate between each pair of bounds, component by component, using a NextDouble
 * fraction in [0, 1). 64-bit results come from eight random bytes. Colors use the same
 * interpolation, with alpha either fixed or drawn separately.
 */
using System;

internal static class RandomExtensions
{
    public static float NextFloatInRange(this Random random, float min, float max)
    {
        return FloatMath.Lerp(min, max, (float)random.NextDouble());
    }

    public static double NextDoubleInRange(this Random random, double min, double max)
    {
        return FloatMath.Lerp(min, max, random.NextDouble());
    }

    public static long NextInt64(this Random random)
    {
        // All 64 bits are random, so any long value can come back, negative ones included.
        byte[] buffer = new byte[8];
        random.NextBytes(buffer);
        return BitConverter.ToInt64(buffer, 0);
    }

    public static long NextInt64InRange(this Random random, long min, long max)
    {
        byte[] buffer = new byte[8];
        random.NextBytes(buffer);
        long value = BitConverter.ToInt64(buffer, 0);
        // The remainder keeps the sign of value, so Math.Abs folds it into 0 to span-1 before min
        // is added, which makes max inclusive. For min 10, max 14 and value -7: -7 % 5 = -2, abs
        // gives 2, and the result is 12.
        return Math.Abs(value % (max - min + 1L)) + min;
    }

    public static RenderMode NextVector2(this Random random, RenderMode min, RenderMode max)
    {
        return new RenderMode(NextFloatInRange(random, min.X, max.X), NextFloatInRange(random, min.Y, max.Y));
    }

    public static Vector3 NextVector3(this Random random, Vector3 min, Vector3 max)
    {
        return new Vector3(NextFloatInRange(random, min.X, max.X), NextFloatInRange(random, min.Y, max.Y), NextFloatInRange(random, min.Z, max.Z));
    }

    public static ColorValue NextVector4(this Random random, ColorValue min, ColorValue max)
    {
        return new ColorValue(NextFloatInRange(random, min.X, max.X), NextFloatInRange(random, min.Y, max.Y), NextFloatInRange(random, min.Z, max.Z), NextFloatInRange(random, min.W, max.W));
    }

    public static Color2 NextColor(this Random random)
    {
        // Red, green and blue are each drawn from 0 to 1, with alpha fixed at 1.
        return new Color2(NextFloatInRange(random, 0f, 1f), NextFloatInRange(random, 0f, 1f), NextFloatInRange(random, 0f, 1f), 1f);
    }

    public static Color2 NextColorRange(this Random random, float min, float max)
    {
        return new Color2(NextFloatInRange(random, min, max), NextFloatInRange(random, min, max), NextFloatInRange(random, min, max), 1f);
    }

    public static Color2 NextColorAlpha(this Random random, float min, float max, float alpha)
    {
        return new Color2(NextFloatInRange(random, min, max), NextFloatInRange(random, min, max), NextFloatInRange(random, min, max), alpha);
    }

    public static Color2 NextColorRanges(this Random random, float min, float max, float minAlpha, float maxAlpha)
    {
        return new Color2(NextFloatInRange(random, min, max), NextFloatInRange(random, min, max), NextFloatInRange(random, min, max), NextFloatInRange(random, minAlpha, maxAlpha));
    }

    public static GridPoint NextIntPoint(this Random random, GridPoint min, GridPoint max)
    {
        // Random.Next excludes its upper bound, so unlike NextInt64InRange, the max coordinates
        // are never returned.
        return new GridPoint(random.Next(min.X, max.X), random.Next(min.Y, max.Y));
    }

    public static TimeSpan NextTimeSpan(this Random random, TimeSpan min, TimeSpan max)
    {
        // Works in ticks, so the result can be any tick count from min to max inclusive.
        return TimeSpan.FromTicks(NextInt64InRange(random, min.Ticks, max.Ticks));
    }
}
