/*
 * Stores a matrix pulled from a source and reports the struct's marshalled byte size as its order.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct LayoutProbe : ISegmentSink
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Payload;

    public int GetOrder()
    {
        // Only the matrix field counts, so this gives 64 bytes.
        return Marshal.SizeOf<LayoutProbe>(this);
    }

    public void Accept(FloatSource source)
    {
        Payload = source.egf();
    }
}
