/*
 * Groups a two-component colour, thickness, opacity, four matrices and three four-component
 * vectors. A C# struct without a layout attribute is still laid out sequentially.
 */
using System.Diagnostics;

internal struct StyleBlock
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Vector2 Color;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Thickness;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Opacity;

    /// <summary>
    /// Color takes 8 bytes and the two floats take 8 more, so Left starts at offset 16. Each matrix
    /// is 64 bytes, which places Fill at offset 272 and makes the whole struct 320 bytes.
    /// </summary>
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Left;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Top;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Right;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Matrix Bottom;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Fill;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Stroke;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public SharpDX.Vector4 Shadow;
}
