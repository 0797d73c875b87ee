/*
 * Sequential-layout record of an int id, two shorts and a final int. The two shorts sit together
 * at offsets 4 and 6, so the record has no padding and occupies 12 bytes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[
    StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)
]
internal struct TouchInfoRecord
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Id;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public short Flags;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public short Width;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Height;
}
