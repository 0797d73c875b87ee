using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct Color4Bytes
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte R;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte G;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte B;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte A;
}
