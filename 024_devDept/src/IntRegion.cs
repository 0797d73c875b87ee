using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct IntRegion
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;

    public IntRegion(int x, int y, int width, int height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }
}
