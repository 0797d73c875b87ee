using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// This is a tagged union. Header and Dimension occupy the first 8 bytes, and every member from
/// offset 8 reinterprets the same memory. Read only the member that matches Dimension, because
/// writing any member clobbers the others.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct ResourceDescription
{
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public BlockHeader Header;

    /// <summary>
    /// This field starts at byte 4, so the layout assumes Header takes no more than 4 bytes.
    /// </summary>
    [FieldOffset(4)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ColorMode Dimension;

    /// <summary>
    /// Several variants below, such as Pair, Duo, Couple and DuoAlt, all hold two ints at the same
    /// bytes. The field names only change how the values are read.
    /// </summary>
    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public WordsUnion Pair;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DuoAlt2 TaggedPair;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Quad2 Quad;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Pair2 QuadAlt;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Quartet2 Quartet;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Single2 Single;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DuoSecond2 DuoSecond;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Duo2 Duo;

    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Couple2 Couple;

    /// <summary>
    /// The field is named DuoAlt but its type is QuadAlt2, which holds four ints. It therefore
    /// spans 16 bytes from offset 8, the same as Quad and Quartet.
    /// </summary>
    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public QuadAlt2 DuoAlt;

    /// <summary>
    /// TaggedPair2 extends past the two-int variants. Its Tag is read from whatever bytes follow
    /// the other variants' pairs.
    /// </summary>
    [FieldOffset(8)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TaggedPair2 Tagged;

    public struct Pair2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int First;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Second;
    }

    public struct TaggedPair2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int First;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Second;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Tag Tag;
    }

    public struct Quad2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Left;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Top;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Right;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Bottom;
    }

    public struct QuadAlt2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int X;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Y;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Height;
    }

    public struct Duo2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Low;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int High;
    }

    public struct Single2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Value;
    }

    public struct DuoAlt2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Min;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Max;
    }

    public struct DuoSecond2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int End;
    }

    /// <summary>
    /// Word and Bits alias bytes 0 to 3, and HighWord and HighBits alias bytes 4 to 7. This is one
    /// 8-byte block with two names for each half.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct WordsUnion
    {
        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Word;

        [FieldOffset(0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Bits;

        [FieldOffset(4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HighWord;

        [FieldOffset(4)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HighBits;
    }

    public struct Quartet2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int A;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int B;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int C;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int D;
    }

    public struct Couple2
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Primary;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Secondary;
    }
}
