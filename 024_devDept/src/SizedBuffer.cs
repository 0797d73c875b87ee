/*
 * Pairs a length and capacity, at offsets 0 and 4, with an owner value and a data field in
 * sequential layout.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SizedBuffer
{
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Length;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public int Capacity;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public ColorValue3 Owner;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public bda Data;
}
