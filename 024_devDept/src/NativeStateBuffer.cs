/*
 * Holds a position and a byte buffer that is created lazily. The nested StateRecord packs two ints
 * and four colour bytes sequentially, 12 bytes in total.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativeStateBuffer
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal byte[] bufferData;

    public byte[] GetBufferData()
    {
        // The first call allocates a 4-byte array and caches it in the field, so later calls
        // return the same array. Because this is a struct, the cached array stays with the copy
        // that called it.
        return bufferData ?? (bufferData = new byte[4]);
    }

    private void SetBufferData(byte[] data)
    {
        bufferData = data;
    }

    internal void Process(ref StateRecord record)
    {
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct StateRecord
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int X;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Y;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Red;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Green;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Blue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Alpha;
    }
}
