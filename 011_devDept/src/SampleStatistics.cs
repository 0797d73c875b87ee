using System;
using System.Collections.Generic;
using System.Linq;

internal static class SampleStatistics
{
    public static double StandardDeviation(this IEnumerable<double> values)
    {
        double dAvg = values.Average();

        // https://en.wikipedia.org/wiki/Standard_deviation
        double dSigma = Math.Sqrt(values.Average(d => Math.Pow(d - dAvg, 2)));

        return dSigma;
    }

    public static double Variance(this IEnumerable<double> values)
    {
        double dAvg = values.Average();

        // https://en.wikipedia.org/wiki/Variance
        double dVariance = values.Average(d => Math.Pow(d - dAvg, 2));

        return dVariance;
    }

    public static double CoefficientOfVariation(this IEnumerable<double> values)
    {
        // Gives infinity or NaN when the mean is zero.
        return values.StandardDeviation() / values.Average();
    }
}
