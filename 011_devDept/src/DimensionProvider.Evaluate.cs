/// <summary>
/// The scoring overload where the caller supplies the first node's sample.
/// </summary>
internal sealed partial class DimensionProvider
{
    /// <summary>
    /// Same as Evaluate(a, b, c, d), but sample e stands for node c's value, so only node d is read
    /// from the map.
    /// </summary>
    public override double Evaluate(Geometry2 a, BoundedWork b, uint c, uint d, Sample e)
    {
        Sample k = new Sample();
        double[] values = new double[base.dimensionTag.SampleCount];

        VectorKernels.DiffBlock(a.ToOffset(d), a, a.ToOffset(c), a, 0, values, base.dimensionTag.SampleCount);

        b.CopyValueTo(d, k);

        return ComputeRelativeDifference(e, k, values);
    }
}
