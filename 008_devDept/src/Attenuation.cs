using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct Attenuation
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Scale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Curve2 Offset;
}
