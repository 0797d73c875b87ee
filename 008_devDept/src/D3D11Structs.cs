/*
 * Defines three field-only structs: a resource handle carrying its owning block header, an integer
 * rectangle tagged with a resource kind, and a slot pairing an index with a format and a size.
 * DebuggerBrowsable Never on every field hides each one from debugger windows.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;



internal struct ResourceHandle2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Guid Id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockHeader Owner;
}



/// <summary>
/// Stores four edges rather than an origin and a size.
/// </summary>
internal struct ViewportRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceKind Kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
}








/// <summary>
/// Usage holds a Size2 value, not flags.
/// </summary>
internal struct ResourceSlot
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceFormat Format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Size2 Usage;
}





