/*
 * Holds four short arrays plus width, height and offset values. Each getter creates its
 * two-element array on first use and stores it in the field. Because this is a struct, that stored
 * array lands only in the copy the getter was called on.
 */
using System.Runtime.InteropServices;

internal struct ShortBufferSet
{
    internal short[] BufferOne;
    internal short[] BufferTwo;
    internal short[] BufferThree;
    internal short[] BufferFour;
    public int Width;
    public int Height;
    public short OffsetX;
    public short OffsetY;

    public short[] GetBufferOne()
    {
        return BufferOne ?? (BufferOne = new short[2]);
    }

    public short[] GetBufferTwo()
    {
        return BufferTwo ?? (BufferTwo = new short[2]);
    }

    public short[] GetBufferThree()
    {
        return BufferThree ?? (BufferThree = new short[2]);
    }

    public short[] GetBufferFour()
    {
        return BufferFour ?? (BufferFour = new short[2]);
    }

    /// <summary>
    /// Sequential interop record of eight shorts, two ints and two shorts, in exactly this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeRecord
    {
        public short FlagsA;
        public short FlagsB;
        public short FlagsC;
        public short FlagsD;
        public short FlagsE;
        public short FlagsF;
        public short FlagsG;
        public short FlagsH;
        public int CountA;
        public int CountB;
        public short FlagsI;
        public short FlagsJ;
    }
}
