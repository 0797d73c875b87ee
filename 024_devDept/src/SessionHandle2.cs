/*
 * Groups two integer parameters with an owner value and a buffer pair in declared order, so ParamA
 * and ParamB sit at offsets 0 and 4.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SessionHandle2
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int ParamA;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int ParamB;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ColorValue3 Owner;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public IntPair Buffer;
}
