/*
 * Holds a kind value and three native booleans for red, green and blue, kept in declared order so
 * the memory layout follows field order.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ChannelSet
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ViewportSettings Kind;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Red;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Green;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public NativeBool Blue;
}
