/*
 * Holds a mapped pointer with its row and depth pitches. The single-pointer constructor zeroes
 * both pitches, and IsEmpty is true only when all three fields are zero, as for
 * default(MappedRegion).
 */
using System;
using System.Diagnostics;

internal struct MappedRegion
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Pointer;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int RowPitch;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int DepthPitch;

    public MappedRegion(IntPtr pointer, int rowPitch, int depthPitch)
    {
        Pointer = pointer;
        RowPitch = rowPitch;
        DepthPitch = depthPitch;
    }

    public MappedRegion(IntPtr pointer)
    {
        Pointer = pointer;
        RowPitch = 0;
        DepthPitch = 0;
    }

    public bool IsEmpty()
    {
        return Pointer == IntPtr.Zero && RowPitch == 0 && DepthPitch == 0;
    }
}
