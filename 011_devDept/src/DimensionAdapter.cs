/// <summary>
/// Scores node pairs from the vector between them and their stored samples. Evaluate fills a
/// dimension-sized buffer with VectorKernels.DiffBlock from the offsets of nodes b and a, reads
/// samples from nodesMap (or takes the given one) and calls ComputeLogRatio. ComputeLogRatio takes
/// p and two bounds from DimensionTag.EvaluateWithBoundsOut: p under 1e-12 yields 0 for equal
/// samples and double.MaxValue otherwise; else it yields exp(ln(larger/smaller bound)/p)-1, so
/// bounds 2 and 8 with p 2 give 1, and double.MaxValue once the exponent reaches 700. UpdateCell
/// sets d to 1 if b's sample is larger, else -1, and e to ComputeScore: 1 - ln(c+1)*z/|b-a| floored
/// at 0, with z from VectorMath.Normalize, and 0 for equal samples.
/// </summary>
internal sealed class DimensionAdapter : AnalysisKernelBase
{
    public DimensionAdapter(DimensionTag a) : base()
    {
        dimension = a.SampleCount;
    }

    public double ComputeLogRatio(Sample a, Sample b, double[] u, ref double p)
    {
        double d = 0;
        double e = 0;

        p = DimensionTag.EvaluateWithBoundsOut(u, (double)a, (double)b, false, ref d, ref e);
        double result = 0;

        if (p < 1.0e-12)
        {
            //如果它们都是同一个端点，那么返回零
            if (a == b)
                result = 0;
            else						// 否则表示无穷大的误差
                result = double.MaxValue;
        }
        else if (p < double.MaxValue)
        {
            double inv = 1.0 / p;
            double q;
            if (d > e)
                q = d / e;
            else
                q = e / d;
            result = inv * System.Math.Log(q);

            if (result < 700)
                result = System.Math.Exp(result) - 1;
            else
                result = double.MaxValue;
        }

        return result;
    }

    public double ComputeLogRatio(Sample a, Sample b, double[] u)
    {
        double d = 0;
        return ComputeLogRatio(a, b, u, ref d);
    }

    public override double Evaluate(Geometry2 nodeIds, BoundedWork nodesMap, uint a, uint b)
    {
        Sample j = new Sample();
        Sample k = new Sample();
        double[] values = new double[dimension];

        VectorKernels.DiffBlock(nodeIds.ToOffset(b), nodeIds, nodeIds.ToOffset(a), nodeIds, 0, values, dimension);

        // first map point
        nodesMap.CopyValueTo(a, j);

        // second map point
        nodesMap.CopyValueTo(b, k);

        return ComputeLogRatio(j, k, values);
    }

    public override double Evaluate(Geometry2 nodeIds, BoundedWork nodesMap, uint a, uint b, Sample c)
    {
        Sample k = new Sample();
        double[] values = new double[dimension];

        VectorKernels.DiffBlock(nodeIds.ToOffset(b), nodeIds, nodeIds.ToOffset(a), nodeIds, 0, values, dimension);

        // second map point
        nodesMap.CopyValueTo(b, k);

        return ComputeLogRatio(c, k, values);
    }

    public override void UpdateCell(Geometry2 nodeIds, BoundedWork nodesMap, uint a, uint b, double c, ref int d, ref double e)
    {
        Sample j = new Sample();
        Sample k = new Sample();
        double[] values = new double[dimension];

        nodesMap.CopyValueTo(a, j);
        nodesMap.CopyValueTo(b, k);

        VectorKernels.DiffBlock(nodeIds.ToOffset(b), nodeIds, nodeIds.ToOffset(a), nodeIds, 0, values, dimension);

        double x, y;
        double z = VectorMath.Normalize(values);
        x = (double)j;
        y = (double)k;

        if (y > x)
            d = 1;
        else
            d = -1;

        e = ComputeScore(x, y, z, c);
    }

    public static double ComputeScore(double a, double b, double c, double d)
    {
        double e = System.Math.Abs(b - a);
        double f = 0;

        if (e > 0)
        {
            f = 1.0 - System.Math.Log(d + 1.0) * (c / e);
            f = System.Math.Max(0.0, f);
        }

        return f;
    }
}
