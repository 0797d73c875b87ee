/*
 * Fills four mesh segments from reader.smf indices 0 to 3, then the viewport, then the trailer
 * vector from one reader.
 */
using System.Runtime.InteropServices;

internal struct QuadMeshCommand : ICommandSink
{
    public MeshData FirstSegment;
    public MeshData SecondSegment;
    public MeshData ThirdSegment;
    public MeshData FourthSegment;
    public ViewportState2 Viewport;
    public SharpDX.Vector4 Trailer;

    public int GetPriority()
    {
        // Returns the struct's unmanaged size in bytes.
        return Marshal.SizeOf<QuadMeshCommand>(this);
    }

    public void Submit(BlockReader reader)
    {
        FirstSegment = reader.smf[0];
        SecondSegment = reader.smf[1];
        ThirdSegment = reader.smf[2];
        FourthSegment = reader.smf[3];
        // Calling Submit on the field lets the viewport update itself in place.
        Viewport.Submit(reader);
        Trailer = reader.sms;
    }
}
