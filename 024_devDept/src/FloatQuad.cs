/*
 * Four floats for a rectangle's position and size, laid out sequentially: X at offset 0, Y at 4,
 * Width at 8, Height at 12.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct FloatQuad
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float X;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Y;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Width;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Height;
}
