/// <summary>
/// Holds header values as a mutable struct: kind, height, depth, stride, offset, length, checksum
/// and flag words, several Frame2 positions, and a ChunkData handle behind ISurfaceKeyAccessor.
/// Because it is a value type, copies are independent, so SetHandle or a field write on a copy
/// leaves the original untouched.
/// </summary>
internal struct HeaderBlock : ISurfaceKeyAccessor
{
    /// <summary>
    /// Every member is hidden from debugger variable windows by DebuggerBrowsable(Never), so
    /// inspect the fields through code or watch expressions.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ChunkData handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Kind;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Height;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Depth;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Flags;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Origin;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Stride;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Offset;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Length;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Anchor;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public uint Checksum;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Reference;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Frame2 Extent;

    /// <summary>
    /// Marked readonly, so calling it through a readonly reference or in-parameter needs no
    /// defensive copy of the struct.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public readonly ChunkData GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(ChunkData value)
    {
        handle = value;
    }
}
