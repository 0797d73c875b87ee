/*
 * Exposes a CurveData as a ParametricCurve, reporting CurveKind.None, the curve's length as its
 * value, and points from PointAt.
 */
using System.Diagnostics;

internal sealed class VectorAdapter : ParametricCurve
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public CurveData Source = new CurveData();

    public VectorAdapter(CurveData source)
    {
        // The empty CurveData from the field initializer is replaced by one built from source.
        Source = new CurveData(source);
    }

    public override CurveKind GetCurveKind()
    {
        return CurveKind.None;
    }

    public override double GetValue()
    {
        return Source.GetLength();
    }

    public override Vector3D2 Evaluate(double t)
    {
        return new Vector3D2(Source.PointAt(t));
    }
}
