/*
 * Scores node pairs by the relative gap between two bounds. ComputeRelativeDifference takes d and
 * bounds x and y from DimensionTag.EvaluateWithBoundsOut. Evaluate feeds it a difference vector
 * sized by dimensionTag.SampleCount and the two samples copied from the BoundedWork map.
 * UpdateCell reports a direction of 1 or -1 plus the score from ComputeScore.
 */
using System;

using Math = System.Math;

internal sealed partial class DimensionProvider : AnalysisKernelBase
{
    public DimensionProvider(DimensionTag e) : base()
    {
        dimensionTag = e;
    }

    public double ComputeRelativeDifference(Sample a, Sample b, double[] c, double d)
    {
        double x = 0;
        double y = 0;
        double f = 0;

        d = DimensionTag.EvaluateWithBoundsOut(c, (double)a, (double)b, false, ref x, ref y);

        // Only an exact zero d counts as degenerate: equal samples give 0 and unequal ones give
        // double.MaxValue.
        if (d == 0)
        {
            if (a == b)
                f = 0;
            else
                f = double.MaxValue;
        }
        else if (d < double.MaxValue)
            f = Math.Abs(x - y) / (x * y);

        return f;
    }

    public double ComputeRelativeDifference(Sample a, Sample b, double[] c)
    {
        return ComputeRelativeDifference(a, b, c, 0);
    }

    public override double Evaluate(Geometry2 a, BoundedWork b, uint c, uint d)
    {
        Sample j = new Sample();
        Sample k = new Sample();
        // The difference vector is sized from the instance dimension, as in UpdateCell.
        double[] values = new double[base.dimensionTag.SampleCount];

        VectorKernels.DiffBlock(a.ToOffset(d), a, a.ToOffset(c), a, 0, values, base.dimensionTag.SampleCount);

        // first map point
        b.CopyValueTo(c, j);

        // second map point
        b.CopyValueTo(d, k);

        return ComputeRelativeDifference(j, k, values);
    }
        
    public override void UpdateCell(Geometry2 nodeIds, BoundedWork nodesMap, uint a, uint b, double c, ref int d, ref double e)
    {
        Sample j = new Sample();
        Sample k = new Sample();
        double[] values = new double[base.dimensionTag.SampleCount];

        VectorKernels.DiffBlock(nodeIds.ToOffset(b), nodeIds, nodeIds.ToOffset(a), nodeIds, 0, values, base.dimensionTag.SampleCount);

        nodesMap.CopyValueTo(a, j);
        nodesMap.CopyValueTo(b, k);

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

    public double ComputeScore(double a, double b, double c, double d)
    {
        double nodeDist = Math.Abs(b - a);
        double relativeError = 0;

        // The cutoff scales with c, so a near-zero gap between the samples leaves the score at 0
        // instead of being divided by.
        if (nodeDist > 1e-12 * c)
        {
            // With a 1, b 3, c 0.5 and d 2 this is 1 - 2*(0.5/2) = 0.5.
            relativeError = 1 - d * (c / nodeDist);
            relativeError = Math.Max(0, relativeError);
        }

        return relativeError;
    }
}
