using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct Size2F
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Height;
}
