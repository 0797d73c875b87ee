/*
 * Sequential-layout record of NativeBool switches for translation, scale, rotation, pivot, delta
 * and bounds, with a flags mode and a nested viewport settings value. It has no behavior. Declared
 * field order fixes the marshaled layout, and every field is hidden from the debugger's variable
 * view.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[
    StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)
]
internal struct ManipulationRecord
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Translation;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Scale;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Rotation;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public ManipulationFlags Mode;
    /// <summary>
    /// ViewportSettings is embedded by value, so its own layout becomes part of this record's
    /// layout.
    /// </summary>
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public ViewportSettings Viewport;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Pivot;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Delta;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public NativeBool Bounds;
}
