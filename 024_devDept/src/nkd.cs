using System.Diagnostics;

/// <summary>
/// No StructLayout attribute, so the runtime's default layout for a struct applies; the field order
/// still matters when it is passed to native code.
/// </summary>
internal struct StyleBlock
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public Float4Block Color;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Thickness;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public float Opacity;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public Float2Block Left;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public Float2Block Top;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public Float2Block Right;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public Float2Block Bottom;

    /// <summary>
    /// The three buffer fields come last and follow the fixed-size floats.
    /// </summary>
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public FloatArrayBuffer Fill;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public FloatArrayBuffer Stroke;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public FloatArrayBuffer Shadow;
}
