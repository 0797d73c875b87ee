/*
 * Sequential-layout record of an int length, two pointer-sized values and a SharpDX result. Its
 * size differs between 32-bit and 64-bit processes because of the nint fields.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[
    StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)
]
internal struct InteropHeader
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Length;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public nint Start;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public nint End;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public SharpDX.Result Owner;
}
