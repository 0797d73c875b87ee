/*
 * Exposes a DistanceSegment through ResourceBase: length and point-at-distance queries go to a
 * DistanceSegment built from the constructor argument, and the reported cap is always Butt.
 */
using System.Diagnostics;

internal sealed class MeasuredShape : ResourceBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DistanceSegment metrics = new DistanceSegment();

    public MeasuredShape(DistanceSegment v)
    {
        metrics = new DistanceSegment(v);
    }
    #region Interface Impl

    public override LineCap2 GetReader()
    {
        return LineCap2.Butt;
    }

    public override double GetLength()
    {
        return metrics.GetLength();
    }

    public override Distance GetPointAt(double l)
    {
        return new Distance(metrics.PointAt(l));
    }
    #endregion
}
