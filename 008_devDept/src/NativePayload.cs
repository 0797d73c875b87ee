/*
 * Holds a single SharpDX matrix copied from a PointSource, and reports its own marshalled size as
 * the processed count.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativePayload : IItemProcessor
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SharpDX.Matrix payload;
    /// <summary>
    /// Structure size.
    /// </summary>
    /// <value>Structure size.</value>
    public int GetProcessedCount()
    {
        return Marshal.SizeOf<NativePayload>(this);
    }

    public void CopyFrom(PointSource source)
    {
        payload = source.GetTransform();
    }
}
