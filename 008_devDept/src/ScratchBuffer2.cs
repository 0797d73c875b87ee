/*
 * Sequential-layout struct holding a width, a height and a byte array, with a nested header struct
 * of offset, length and kind fields.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct ScratchBuffer2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Height;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] internal byte[] Data;
    /// <summary>
    /// Creates a 4-byte array on the first call and returns that same array afterwards. When called
    /// on a copy of the struct, the new array is stored in the copy only.
    /// </summary>
    public byte[] GetOrCreateData() { return Data ?? (Data = new byte[4]); }

    internal void Apply(ref ScratchBuffer2.ScratchHeader fields) { fields.Reset(); }

    internal struct ScratchHeader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Offset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public int Length;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public byte Kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte fieldAlignment0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte fieldAlignment1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private byte fieldAlignment2;
        internal void Reset() { }
    }
}
