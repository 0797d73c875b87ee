/*
 * Two fixed-size value types. The first is a four-float block laid out in declaration order. The
 * second pairs two 12-byte arrays, created on first use, with a nested 24-byte struct. Because
 * ByteBlocks is itself a struct, each copy carries its own array references. The byte arrays are
 * cached only in the instance whose getter allocated them.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout with 4-byte packing keeps the four floats in declaration order at offsets 0,
/// 4, 8 and 12, for 16 bytes with no padding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=4)]
internal struct PackedFloat4
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float xCenter;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float yCenter;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float xScale;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public float W;

    /// <summary>
    /// Assigns the fields in the same order as they are laid out in memory.
    /// </summary>
    public PackedFloat4(float xCenter, float yCenter, float xScale, float w)
    {
        this.xCenter = xCenter;
        this.yCenter = yCenter;
        this.xScale = xScale;
        this.W = w;
    }
}


/// <summary>
/// Holds two lazily created byte arrays. Each getter's ??= write lands on the struct it is called
/// on. Calling a getter on a copy, such as a value returned from a property, caches the array only
/// in that copy, and the next call on the original allocates again.
/// </summary>
internal struct ByteBlocks
{
    /// <summary>
    /// Stays null until GetFirstBytes runs. After that it refers to one 12-byte array that later
    /// calls return rather than replace.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal byte[] _a;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal byte[] _b;

    /// <summary>
    /// The first call allocates 12 zeroed bytes. Every later call on the same instance returns that
    /// same array, so writes through it are seen by all later callers.
    /// </summary>
    public byte[] GetFirstBytes() => _a ?? (_a = new byte[12]);

    /// <summary>
    /// Same lazy rule as GetFirstBytes, but for a separate 12-byte array that is independent of the
    /// first.
    /// </summary>
    public byte[] GetSecondBytes() => _b ?? (_b = new byte[12]);

    /// <summary>
    /// The block is taken by ref so that Reset acts on the caller's storage rather than on a copy
    /// made for the call.
    /// </summary>
    internal void ResetBlock(ref ByteBlocks.PackedBytes24 a)
    {
        a.Reset();
    }

    /// <summary>
    /// Twenty-four one-byte fields in declaration order, so the struct spans 24 bytes. Only the
    /// bytes at offsets 0 and 12 are public; the rest can be reached only by code inside the
    /// struct.
    /// </summary>
    internal struct PackedBytes24
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public byte Byte0;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte B;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte C;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte D;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte E;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte F;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte G;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte H;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte I;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte J;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte K;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte L;
        /// <summary>
        /// Thirteenth field, so it sits at byte offset 12, directly after the twelve bytes that
        /// start with Byte0.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public byte Byte12;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte N;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte O;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte P;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte Q;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte R;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte S;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte T;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte U;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte V;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte W;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte X;

        internal void Reset()
        {
        }
    }
}
