using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

internal sealed class MetricMode
{
    private ToolpathEvaluator linearEvaluator;
    private DistanceEvaluator pointEvaluator;
    private double exponent;

    public MetricMode(MeshBuilder2 mesh, double exponent, bool flag)
    {
        linearEvaluator = new ToolpathEvaluator(mesh);
        pointEvaluator = new DistanceEvaluator(mesh, flag);
        this.exponent = exponent;
    }

    public void SetExponent(double value)
    {
        exponent = value;
    }

    public double Exponent()
    {
        return exponent;
    }

    public bool IsSubLinear()
    {
        return exponent < 1d;
    }

    public double EvaluateLinear(TetraElement element)
    {
        return linearEvaluator.Evaluate(element);
    }

    public double EvaluatePoints(Segment2 segment, bool flag)
    {
        return pointEvaluator.Evaluate(segment, flag);
    }

    public double Blend(double first, double second)
    {
        return Blend(first, second, exponent);
    }

    /// <summary>
    /// Below power 1 the result is first * (second / first)^power, a geometric blend. For example,
    /// first 4, second 16 and power 0.5 give 8. At power 1 or above, second is returned unchanged.
    /// Below 1, first must be nonzero.
    /// </summary>
    public static double Blend(double first, double second, double power)
    {
        double result;
        if (power < 1d)
            result = Math.Pow(second / first, power) * first;
        else
            result = second;
        return result;
    }
}
