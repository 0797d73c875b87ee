/*
 * Packs four native booleans in declared order. Their offsets depend on the size of NativeBool, so
 * the field order fixes the layout.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct QuadBlock
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool First;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Second;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Third;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Fourth;
}
