using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Unlike ViewportRecord, this record stores an origin and a size. Right is X plus Width.
/// </summary>
internal struct IntRegion
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;
}
