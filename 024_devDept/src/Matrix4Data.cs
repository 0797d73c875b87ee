/*
 * Holds a 4 by 4 block of floats as sixteen sequential fields packed on 4-byte boundaries, giving
 * a 64-byte record with no padding and no behavior. Fields are declared with the first index
 * varying slowest, so Cell01 sits at byte offset 4, Cell10 at 16 and Cell33 at 60. Whether that
 * first index means a row or a column depends on the code that fills and reads the record.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Pack = 4 equals the float size, so it inserts no padding between these cells.
/// </summary>
[
    StructLayout(LayoutKind.Sequential, Pack = 4)
]
internal struct Matrix4Data
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell00;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell01;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell02;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell03;
    /// <summary>
    /// The second group of four cells starts at byte offset 16.
    /// </summary>
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell10;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell11;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell12;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell13;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell20;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell21;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell22;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell23;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell30;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell31;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell32;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public float Cell33;
}
