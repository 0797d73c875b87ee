/*
 * Bundles dimensions, origin, bounds, palette, brush, flags and further state values into one
 * sequentially laid out struct, so the state can be copied or passed as a single value.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SessionState
{
    /// <summary>
    /// Width and Height lead the struct at offsets 0 and 4. Inserting or reordering fields moves
    /// every later field and changes the layout that anything relying on field order sees.
    /// </summary>
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Width;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Height;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ColorValue3 Origin;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Bounds;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public IntPair Palette;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ResultCode Brush;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Flags;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public anj Margin;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ScaleFactor Cursor;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public aif Style;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public PaletteEntry Layer;
}
