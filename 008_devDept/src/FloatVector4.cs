/*
 * Four floats in X, Y, Z, W order. Sequential layout with 4-byte packing fixes the memory layout
 * at 16 bytes with no padding.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct FloatVector4
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Z;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float W;

    public FloatVector4(float x, float y, float z, float w)
    {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }
}
