/*
 * Holds a parse state as plain data: a name, an integer kind, three dimensions, three boxed
 * values, a long stamp, and header, footer and extra-state blocks. The nested CharBuffer is a
 * sequentially laid-out record of 128 UTF-16 characters followed by counters, native-sized
 * handles, a timestamp and three block values, so its field order fixes every offset.
 */
using System;
using System.Runtime.InteropServices;

internal struct NativeParseState
{
    public string Name;
    public int Kind;
    public int Width;
    public int Height;
    public int Depth;
    public BoxedValue FirstBox;
    public BoxedValue SecondBox;
    public BoxedValue ThirdBox;
    public long Stamp;
    public BlockHeaderType BlockHeader;
    public BlockFooterType BlockFooter;
    public ExtraStateType ExtraState;

    /// <summary>
    /// Sequential layout keeps fields in declaration order, the Unicode charset marshals each char
    /// as two bytes, and Pack = sizeof(int) caps field alignment at 4 bytes; reordering, adding or
    /// resizing any field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = sizeof(int), CharSet = CharSet.Unicode)]
    internal struct CharBuffer
    {
        /// <summary>
        /// Char000 to Char127 are 128 separate fields rather than an array, so the characters lie
        /// inline at offsets 0, 2, up to 254 instead of behind a reference.
        /// </summary>
        public char Char000;
        public char Char001;
        public char Char002;
        public char Char003;
        public char Char004;
        public char Char005;
        public char Char006;
        public char Char007;
        public char Char008;
        public char Char009;
        public char Char010;
        public char Char011;
        public char Char012;
        public char Char013;
        public char Char014;
        public char Char015;
        public char Char016;
        public char Char017;
        public char Char018;
        public char Char019;
        public char Char020;
        public char Char021;
        public char Char022;
        public char Char023;
        public char Char024;
        public char Char025;
        public char Char026;
        public char Char027;
        public char Char028;
        public char Char029;
        public char Char030;
        public char Char031;
        public char Char032;
        public char Char033;
        public char Char034;
        public char Char035;
        public char Char036;
        public char Char037;
        public char Char038;
        public char Char039;
        public char Char040;
        public char Char041;
        public char Char042;
        public char Char043;
        public char Char044;
        public char Char045;
        public char Char046;
        public char Char047;
        public char Char048;
        public char Char049;
        public char Char050;
        public char Char051;
        public char Char052;
        public char Char053;
        public char Char054;
        public char Char055;
        public char Char056;
        public char Char057;
        public char Char058;
        public char Char059;
        public char Char060;
        public char Char061;
        public char Char062;
        public char Char063;
        public char Char064;
        public char Char065;
        public char Char066;
        public char Char067;
        public char Char068;
        public char Char069;
        public char Char070;
        public char Char071;
        public char Char072;
        public char Char073;
        public char Char074;
        public char Char075;
        public char Char076;
        public char Char077;
        public char Char078;
        public char Char079;
        public char Char080;
        public char Char081;
        public char Char082;
        public char Char083;
        public char Char084;
        public char Char085;
        public char Char086;
        public char Char087;
        public char Char088;
        public char Char089;
        public char Char090;
        public char Char091;
        public char Char092;
        public char Char093;
        public char Char094;
        public char Char095;
        public char Char096;
        public char Char097;
        public char Char098;
        public char Char099;
        public char Char100;
        public char Char101;
        public char Char102;
        public char Char103;
        public char Char104;
        public char Char105;
        public char Char106;
        public char Char107;
        public char Char108;
        public char Char109;
        public char Char110;
        public char Char111;
        public char Char112;
        public char Char113;
        public char Char114;
        public char Char115;
        public char Char116;
        public char Char117;
        public char Char118;
        public char Char119;
        public char Char120;
        public char Char121;
        public char Char122;
        public char Char123;
        public char Char124;
        public char Char125;
        public char Char126;
        public char Char127;
        /// <summary>
        /// Length starts at offset 256, right after the 128 two-byte characters; the four ints fill
        /// offsets 256 to 271.
        /// </summary>
        public int Length;
        public int Capacity;
        public int Flags;
        public int Reserved;
        /// <summary>
        /// nint is 4 bytes in a 32-bit process and 8 in a 64-bit one, so Handle starts at 272 in
        /// both but Token ends at 284 or 296 respectively.
        /// </summary>
        public nint Handle;
        public nint Context;
        public nint Token;
        /// <summary>
        /// With the 4-byte pack cap, Timestamp starts at 284 in a 32-bit process even though a long
        /// normally aligns to 8; in a 64-bit process it starts at 296.
        /// </summary>
        public long Timestamp;
        /// <summary>
        /// The offsets of these last three fields, and so the struct's total size, depend on the
        /// sizes of their own types.
        /// </summary>
        public BlockHeaderType Owner;
        public BlockFooterType Parent;
        public ExtraStateType Source;
    }
}
