using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct CornerRadii
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool TopLeft;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool TopRight;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool BottomLeft;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool BottomRight;
}
