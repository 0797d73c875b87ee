/*
 * Holds one matrix read from a FloatSource, and GetOrder returns the struct's unmanaged size.
 */
using System.Runtime.InteropServices;

internal struct StateBlob : ISegmentSink
{
    public SharpDX.Matrix Payload;

    public int GetOrder()
    {
        return Marshal.SizeOf<StateBlob>(this);
    }

    public void Accept(FloatSource source)
    {
        Payload = source.egf();
    }
}
