using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The fields are laid out in sequence with 4-byte packing, so their order matches the native
/// matrix. Reordering them would change what native code reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct FloatMatrix
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M11;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M12;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M21;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M22;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float OffsetX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float OffsetY;

    public FloatMatrix(float m11, float m12, float m21, float m22, float offsetX, float offsetY)
    {
        M11 = m11;
        M12 = m12;
        M21 = m21;
        M22 = m22;
        OffsetX = offsetX;
        OffsetY = offsetY;
    }
}
