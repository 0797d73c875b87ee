/*
 * Static numeric helpers: a logarithmic mean of two values and normalization by it, linear
 * interpolation, the sum of a geometric series with ratio second/first, and rounding to a multiple
 * of a step. Near-degenerate ratios use truncated series instead of the closed form.
 */
using System;

/// <summary>
/// Helper functions for arc-length normalization and geometric growth interpolation.
/// </summary>
internal class InterpolationMath
{
    public InterpolationMath()
    {
    }

    public static double NormalizeByArc(double value, double start, double end, bool invertIfLarger)
    {
        double factor = ArcLengthFactor(start, end);
        if (invertIfLarger && value > factor)
            value = factor / value;
        else if (factor > 0.0)
            value /= factor;
        else
            value = 0.0;
        return value;
    }

    public static double ArcLengthFactor(double a, double b)
    {
        if (a > b)
            ArrayFiller.Swap<double>(ref a, ref b);

        // factor * a equals (b - a) / ln(b / a), the logarithmic mean of a and b; below ratio 0.1
        // a series replaces the log. For example, a = 1 and b = 2 give 1 / ln 2, about 1.4427.
        double ratio = (b - a) / a;
        double factor;
        if (ratio < 0.1)
        {
            ratio *= 0.5;
            factor = 1.0 + ratio * (1.0 - 0.3333333333333333 * ratio * (1.0 - ratio * (1.0 - 1.2666666666666666 * ratio)));
        }
        else
        {
            factor = ratio / Math.Log(ratio + 1.0);
        }
        return factor * a;
    }

    public static double Lerp(double t, double a, double b)
    {
        return a + t * (b - a);
    }

    public static double GrowthFactor(double exponent, double first, double second)
    {
        double ratio = second / first;
        double result;
        // Uses the closed form (r^n - 1) / (r - 1) except within 0.001 of r = 1, where a binomial
        // series avoids dividing by a tiny r - 1; for example, exponent 2 with r = 3 gives 4.
        if (ratio > 1.001 || ratio < 0.999)
        {
            result = (Math.Pow(ratio, exponent) - 1.0) / (ratio - 1.0);
        }
        else
        {
            double delta = ratio - 1.0;
            result = exponent * (1.0 + (exponent - 1.0) * (0.5 * delta) * (1.0 + (exponent - 2.0) * (delta / 3.0) * (1.0 + (exponent - 3.0) * (0.25 * delta))));
        }

        if (0.0 <= exponent && exponent <= 1.0)
        {
            if (result < 0.0)
                result = 0.0;
            if (result > 1.0)
                result = 1.0;
        }
        return result;
    }

    public static uint RoundUpToMultiple(double value, uint step)
    {
        // Convert.ToUInt32 rounds to nearest, then truncates to a multiple of step. The result
        // moves up one step when value exceeds the geometric mean of the two neighbouring
        // multiples; for example, 7.2 with step 5 gives 5 * 10 = 50 < 51.84, so the result is 10.
        uint result = step * (Convert.ToUInt32(value) / step);
        if (result * (result + step) < value * value)
            result += step;
        return result;
    }
}
