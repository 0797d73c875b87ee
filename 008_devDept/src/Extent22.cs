using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct Extent22
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Minimum;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RawBool Maximum;
}
