using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// Three ints followed by a float, 16 bytes in sequential order.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
internal struct RegionRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Extra;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Ratio;
}
