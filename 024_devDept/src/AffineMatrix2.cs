/*
 * Six floats for a 2D affine transform, packed on 4-byte boundaries into 24 bytes, plus a
 * by-reference event delegate.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct AffineMatrix2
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
}

/// <summary>
/// Handlers receive args by reference, so they can change a struct argument in place and the raiser
/// sees the change.
/// </summary>
internal delegate void RefEventHandler<T>(object sender, ref T args);
