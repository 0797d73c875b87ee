using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct SubresourceRange
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceReference Resource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int MipLevel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ArraySlice;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;
}
