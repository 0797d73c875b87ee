using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// Two ints in sequential order, 8 bytes, with Width first.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SizeInfo
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;
}
