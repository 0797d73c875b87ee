/*
 * Pairs a lazily created 64-byte array with a nested struct of 64 single-byte fields that has the
 * same size. GetBuffer creates the array on first use and returns that same array on later calls
 * on the same variable. ResetState takes a ByteBlock by reference and has an empty body.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct ScratchBuffer
{
    /// <summary>
    /// Stays null until GetBuffer runs or code with internal access assigns it. Because
    /// ScratchBuffer is a struct, copies made before the first GetBuffer call each allocate their
    /// own array, while copies made after it share one array reference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal byte[] Buffer;

    /// <summary>
    /// The null-coalescing assignment writes into the struct instance it is called on. When it is
    /// called through a readonly field or a temporary copy, the write lands on a copy, so each call
    /// allocates a new 64-byte array. An array that is already assigned is returned as it is,
    /// whatever its length, so the length of 64 holds only for arrays created here.
    /// </summary>
    public byte[] GetBuffer()
    {
        return Buffer ?? (Buffer = new byte[64]);
    }

    /// <summary>
    /// Replaces the array reference without copying any contents. A null argument makes the next
    /// GetBuffer call allocate a fresh array.
    /// </summary>
    private void SetBuffer(byte[] buffer)
    {
        Buffer = buffer;
    }

    internal void ResetState(ref ByteBlock block)
    {
    }

    /// <summary>
    /// Sequential layout of 64 byte-sized fields leaves no padding, so the struct occupies exactly
    /// 64 bytes, which matches the length GetBuffer allocates. CharSet has no effect here because
    /// the struct holds no strings or chars.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct ByteBlock
    {
        /// <summary>
        /// Each field ByteNN sits at byte offset NN in declaration order, from Byte00 at offset 0
        /// to Byte63 at offset 63.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte00;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte01;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte02;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte03;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte04;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte05;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte06;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte07;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte08;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte09;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte10;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte11;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte12;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte13;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte14;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte15;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte16;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte17;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte18;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte19;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte20;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte21;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte22;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte23;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte24;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte25;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte26;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte27;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte28;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte29;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte30;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte31;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte32;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte33;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte34;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte35;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte36;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte37;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte38;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte39;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte40;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte41;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte42;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte43;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte44;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte45;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte46;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte47;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte48;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte49;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte50;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte51;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte52;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte53;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte54;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte55;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte56;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte57;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte58;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte59;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte60;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte61;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte62;

        /// <summary>
        /// Byte63 is the last field, at offset 63. Adding or removing a field moves the size away
        /// from the 64 bytes that GetBuffer allocates.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public byte Byte63;
    }
}
