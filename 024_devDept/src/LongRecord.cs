/*
 * Holds eleven 64-bit values in sequential layout with no padding between them, 88 bytes in all.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct LongRecord
{
    /// <summary>
    /// Field1 sits at offset 0 and each later field starts 8 bytes after the one before, so Field11
    /// starts at offset 80. Reordering or inserting fields shifts every later offset.
    /// </summary>
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field1;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field2;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field3;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field4;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field5;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field6;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field7;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field8;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field9;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field10;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    public long Field11;
}
