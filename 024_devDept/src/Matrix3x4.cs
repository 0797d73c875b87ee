using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// Twelve floats laid out row by row, from M11 to M34, for 48 bytes. Pack = 4 matches float
/// alignment, so no padding is inserted. Field order is the native memory order and must not be
/// changed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Matrix3x4
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M11;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M12;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M13;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M14;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M21;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M22;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M23;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M24;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M31;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M32;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M33;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float M34;
}
