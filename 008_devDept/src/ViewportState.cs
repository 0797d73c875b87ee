/*
 * Marshalable record of viewport values filled from a PointSource. CopyFrom first hands the source
 * to the inner aur, then copies the position, both scales, the flags and the angle.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct ViewportState : IItemProcessor
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private aur inner;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 position;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float scaleX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float scaleY;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float angle;

    public int GetProcessedCount()
    {
        // Returns the unmanaged byte size of this struct as computed by Marshal.SizeOf, whatever
        // the field values are.
        return Marshal.SizeOf<ViewportState>(this);
    }

    public void CopyFrom(PointSource a)
    {
        inner.__ncec1881d7f043a3efc08791a(a);
        this.position = new SharpDX.Vector4(a.xsk().pkn());
        this.scaleX = a.xry;
        this.scaleY = a.xrz;
        this.flags = a.xsb;
        this.angle = a.xsc;
    }
}
