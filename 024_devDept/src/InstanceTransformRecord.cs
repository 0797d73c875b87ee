/*
 * Declares three plain data records with no behavior: a per-instance transform record built from
 * SharpDX vectors and floats, and two records of integers, shorts and NativeBool values. Because
 * these records carry no logic, their only contract is their memory layout. Field order, field
 * types and the field count are therefore what a change can break. Every field is hidden from the
 * debugger's variable view.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Without an explicit layout attribute, a C# struct still defaults to sequential layout. The size
/// works out as three Vector4 fields (48 bytes) plus four Vector2 fields (32 bytes) plus eight
/// floats (32 bytes), for 112 bytes with no padding, a multiple of 16.
/// </summary>
internal struct InstanceTransformRecord
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector4 Position;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector4 Offset;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector2 Direction;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector2 Tangent;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector2 Normal;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector2 Bitangent;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Vector4 Anchor;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float ScaleX;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float ScaleY;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float ScaleZ;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Rotation;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Opacity;
    /// <summary>
    /// The three reserved floats are private and never set here. They raise the float block from 20
    /// to 32 bytes, so removing any of them changes the 112-byte total.
    /// </summary>
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    private float Reserved0;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    private float Reserved1;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    private float Reserved2;
}

/// <summary>
/// Sequential layout fixes the marshaled field order, so reordering or retyping these fields
/// changes the layout seen across interop.
/// </summary>
[
    StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)
]
internal struct NativeHeaderRecord
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Kind;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Payload;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Count;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public short Left;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public short Top;
}

/// <summary>
/// Sequential record of seven ints followed by a NativeBool. Its marshaled layout follows this
/// declared order.
/// </summary>
[
    StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)
]
internal struct ViewportRecord2
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int X;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Y;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Width;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Height;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Left;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Top;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Right;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Bounds;
}
