using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Pack 4 with six 4-byte fields gives a fixed 24-byte layout with no padding. Field order matters
/// if this is marshalled.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct ScrollState
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float MinDepth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float MaxDepth;
}
