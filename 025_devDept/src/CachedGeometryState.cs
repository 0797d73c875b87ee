/*
 * Value-type record holding counts, offsets, dimensions, minimum coordinates, a value array and a
 * source entry, all hidden from the debugger view. It also holds an owner handle that BindableBase
 * reaches through the root-node accessors.
 */
using System.Diagnostics;
using devDept.Geometry;

internal struct CachedGeometryState : BindableBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OwnerRef handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Offset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Stride;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Capacity;
    /// <summary>
    /// Values is an array reference, so copies of this struct share the same array.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double[] Values;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public EntryRecord Source;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char Separator;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Height;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public uint Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double MinX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double MinY;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public double MinZ;

    [System.Runtime.CompilerServices.SpecialName]
    public OwnerRef GetHandle()
    {
        return handle;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetHandle(OwnerRef value)
    {
        handle = value;
    }

    /// <summary>
    /// Because this is a struct, calling SetRootNode through the BindableBase interface changes a
    /// boxed copy, and the original variable does not see the new handle unless the box is stored
    /// back.
    /// </summary>
    OwnerRef BindableBase.GetRootNode() { return GetHandle(); }
    void BindableBase.SetRootNode(OwnerRef value) { SetHandle(value); }
}
