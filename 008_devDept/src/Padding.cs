using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct Padding
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
}
