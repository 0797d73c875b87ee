/*
 * Overlays several payload shapes on the same memory. A tag sits at offset 0 and a small status
 * value at offset 4, then six views all start at offset 8. Writing through any view overwrites the
 * bytes the others read, so a reader must use the view that matches how the bytes were written.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

[StructLayout (LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct ValueOverlay
{
    [FieldOffset (0)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ColorValue3 Tag;

    [FieldOffset (4)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public StatusCode Small;

    [FieldOffset (8)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public PayloadUnion.DimensionRecord Rect;

    [FieldOffset (8)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public PayloadUnion.IntBox Points;

    [FieldOffset (8)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public PayloadUnion.TripleRecord Extent;

    /// <summary>
    /// Ints and Pairs share their first eight bytes. Ints.First aliases Pairs.A at offset 8 and
    /// Ints.Second aliases Pairs.B at offset 12, so setting one changes the other.
    /// </summary>
    [FieldOffset (8)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ValueOverlay.Int2Block Ints;

    [FieldOffset (8)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ValueOverlay.Int4Block Pairs;

    [FieldOffset (8)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public PayloadUnion.CoordRecord Ranges;

    /// <summary>
    /// Four ints at relative offsets 0, 4, 8 and 12, 16 bytes in all.
    /// </summary>
    [StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct Int4Block
    {
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        public int A;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        public int B;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        public int C;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        public int D;
    }

    [StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct Int2Block
    {
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        public int First;

        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        public int Second;
    }
}

/// <summary>
/// Raw and Handle both start at offset 0, so Raw views the first four bytes of whatever Handle
/// holds, and writing Raw changes those bytes of Handle.
/// </summary>
[StructLayout (LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct HandleUnion
{
    [FieldOffset (0)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ahw Handle;

    [FieldOffset (0)]
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Raw;
}
