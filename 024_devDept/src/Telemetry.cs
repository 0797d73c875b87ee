/*
 * Holds a text span with its offset, length, mode and kind, three boxed values, a timestamp and
 * three trailing descriptors. Alongside it sits Layout, a fixed-size sequential record of the kind
 * used for native interop, and ApplyLayout takes a Layout by reference.
 */
using System.Runtime.InteropServices;

internal struct Telemetry
{
	public string Text;
	/// <summary>
	/// Offset and Length are plain ints, and this struct makes no range check against Text.
	/// </summary>
	public int Offset;
	public int Length;
	public int Mode;
	public int Kind;
	public BoxedValue Payload;
	public BoxedValue Context;
	public BoxedValue Extra;
	public long Timestamp;
	public Descriptor Descriptor;
	public BlockFooterType Region;
	public ExtraStateType Source;

	internal void ApplyLayout(ref Telemetry.Layout layout)
	{
	}

	/// <summary>
	/// Pack = 4 caps field alignment at four bytes, so the 8-byte Total and, in a 64-bit process,
	/// each nint sit on the next four-byte boundary rather than an eight-byte one.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
	internal struct Layout
	{
		/// <summary>
		/// CharSet.Unicode makes each char two bytes, so the 128 char fields form a 256-byte block
		/// at offsets 0 to 255.
		/// </summary>
		public char Char1;
		public char Char2;
		public char Char3;
		public char Char4;
		public char Char5;
		public char Char6;
		public char Char7;
		public char Char8;
		public char Char9;
		public char Char10;
		public char Char11;
		public char Char12;
		public char Char13;
		public char Char14;
		public char Char15;
		public char Char16;
		public char Char17;
		public char Char18;
		public char Char19;
		public char Char20;
		public char Char21;
		public char Char22;
		public char Char23;
		public char Char24;
		public char Char25;
		public char Char26;
		public char Char27;
		public char Char28;
		public char Char29;
		public char Char30;
		public char Char31;
		public char Char32;
		public char Char33;
		public char Char34;
		public char Char35;
		public char Char36;
		public char Char37;
		public char Char38;
		public char Char39;
		public char Char40;
		public char Char41;
		public char Char42;
		public char Char43;
		public char Char44;
		public char Char45;
		public char Char46;
		public char Char47;
		public char Char48;
		public char Char49;
		public char Char50;
		public char Char51;
		public char Char52;
		public char Char53;
		public char Char54;
		public char Char55;
		public char Char56;
		public char Char57;
		public char Char58;
		public char Char59;
		public char Char60;
		public char Char61;
		public char Char62;
		public char Char63;
		public char Char64;
		public char Char65;
		public char Char66;
		public char Char67;
		public char Char68;
		public char Char69;
		public char Char70;
		public char Char71;
		public char Char72;
		public char Char73;
		public char Char74;
		public char Char75;
		public char Char76;
		public char Char77;
		public char Char78;
		public char Char79;
		public char Char80;
		public char Char81;
		public char Char82;
		public char Char83;
		public char Char84;
		public char Char85;
		public char Char86;
		public char Char87;
		public char Char88;
		public char Char89;
		public char Char90;
		public char Char91;
		public char Char92;
		public char Char93;
		public char Char94;
		public char Char95;
		public char Char96;
		public char Char97;
		public char Char98;
		public char Char99;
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
		public char Char128;
		/// <summary>
		/// The four ints follow the char block at offsets 256, 260, 264 and 268.
		/// </summary>
		public int Number1;
		public int Number2;
		public int Number3;
		public int Number4;
		/// <summary>
		/// The pointers start at offset 272 and take 4 bytes each in a 32-bit process or 8 in a
		/// 64-bit one, so Total lands at 284 or 296.
		/// </summary>
		public nint Pointer1;
		public nint Pointer2;
		public nint Pointer3;
		public long Total;
		/// <summary>
		/// These three fields have the same types as the outer struct's last three.
		/// </summary>
		public Descriptor Descriptor;
		public BlockFooterType Region;
		public ExtraStateType Source;
	}
}
