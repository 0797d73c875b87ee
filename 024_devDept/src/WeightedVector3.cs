/*
 * Blittable pair of a SharpDX RawVector3 point and a float weight, laid out sequentially with
 * 4-byte packing, so it spans 16 bytes: three floats, then the weight.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;


[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct WeightedVector3
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Mathematics.Interop.RawVector3 Point;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Weight;

    public WeightedVector3(SharpDX.Mathematics.Interop.RawVector3 point, float weight)
    {
        Point = point;
        Weight = weight;
    }
}
