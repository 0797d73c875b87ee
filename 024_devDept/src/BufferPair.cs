/*
 * Keeps two byte buffers that are allocated lazily as 12-byte arrays, and nests a fixed-layout
 * block of 24 single-byte fields. Each getter creates its array on the first call and stores it
 * back into the struct, so later calls on the same instance return that same array.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct BufferPair
{
    /// <summary>
    /// Null until GetPrimaryBytes runs; the field is internal, so other code in the assembly can
    /// also assign it an array of any length.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal byte[] PrimaryBytes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal byte[] SecondaryBytes;

    public byte[] GetPrimaryBytes()
    {
        // BufferPair is a struct, so the new array is stored only in the instance the call is made
        // on; calling this on a copy, such as a value returned from a method, allocates an array
        // the original never sees.
        return PrimaryBytes ?? (PrimaryBytes = new byte[12]);
    }

    private void SetPrimaryBytes(byte[] value)
    {
        PrimaryBytes = value;
    }

    public byte[] GetSecondaryBytes()
    {
        // Same rule as the primary buffer: null becomes a new zeroed 12-byte array, and an
        // existing array is returned unchanged whatever its length.
        return SecondaryBytes ?? (SecondaryBytes = new byte[12]);
    }

    private void SetSecondaryBytes(byte[] value)
    {
        SecondaryBytes = value;
    }

    /// <summary>
    /// Sequential layout keeps the byte fields in declared order, and single bytes need no
    /// alignment padding, so the block is exactly 24 bytes long.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct ScratchBlock
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved01;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved02;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved03;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved04;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved05;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved06;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved07;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved08;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved09;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved10;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved11;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved12;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved13;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved14;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved15;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved16;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved17;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved18;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved19;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved20;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved21;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved22;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved23;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Reserved24;
    }
}
