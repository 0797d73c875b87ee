/*
 * Describes an image's width, height, depth, data offset and size, format and flags in sequential
 * layout. DataOffset and DataSize are long, so they can hold values above int.MaxValue, while the
 * dimensions stay int.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ImageDescriptor
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Depth;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long DataOffset;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long DataSize;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public me Format;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Flags;
}
