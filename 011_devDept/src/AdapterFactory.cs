using System;

/// <summary>
/// Machine constants looked up by the first letter of the name: E relative epsilon, S safe minimum,
/// B radix, P epsilon times radix, N mantissa digits, R 1 when rounding, M minimum exponent,
/// U smallest value, L maximum exponent, O largest value. The values come from the pipeline once,
/// on the first lookup; any other letter gives 0.
/// </summary>
internal sealed class AdapterFactory
{
    private StringMatcher matcher;
    private Pipeline pipeline;
    private bool firstCall = true;
    private double epsilon;
    private double safeMinimum;
    private double radix;
    private double precision;
    private double digits;
    private double rounding;
    private double minExponent;
    private double minValue;
    private double maxExponent;
    private double maxValue;

    public AdapterFactory(StringMatcher matcher, Pipeline pipeline)
    {
        this.matcher = matcher;
        this.pipeline = pipeline;
    }

    public double GetParameter(string name)
    {
        if (firstCall)
        {
            firstCall = false;
            int beta = 0, it = 0, imin = 0, imax = 0;
            bool rounds = false;
            double eps = 0.0, rmin = 0.0, rmax = 0.0;
            pipeline.ComputeBasis(ref beta, ref it, ref rounds, ref eps, ref imin, ref rmin, ref imax, ref rmax);
            radix = beta;
            digits = it;
            if (rounds)
            {
                rounding = 1.0;
                epsilon = Math.Pow(radix, 1 - it) / 2.0;
            }
            else
            {
                rounding = 0.0;
                epsilon = Math.Pow(radix, 1 - it);
            }
            precision = epsilon * radix;
            minExponent = imin;
            minValue = rmin;
            maxExponent = imax;
            maxValue = rmax;
            // The reciprocal of the largest value must not overflow, so the safe minimum is raised
            // slightly above it when it is not already smaller.
            safeMinimum = rmin;
            double small = 1.0 / rmax;
            if (small >= safeMinimum)
            {
                safeMinimum = small * (1.0 + epsilon);
            }
        }
        if (matcher.IsSameInitial(name, "E")) return epsilon;
        if (matcher.IsSameInitial(name, "S")) return safeMinimum;
        if (matcher.IsSameInitial(name, "B")) return radix;
        if (matcher.IsSameInitial(name, "P")) return precision;
        if (matcher.IsSameInitial(name, "N")) return digits;
        if (matcher.IsSameInitial(name, "R")) return rounding;
        if (matcher.IsSameInitial(name, "M")) return minExponent;
        if (matcher.IsSameInitial(name, "U")) return minValue;
        if (matcher.IsSameInitial(name, "L")) return maxExponent;
        if (matcher.IsSameInitial(name, "O")) return maxValue;
        return 0.0;
    }
}
