/*
 * Holds one record as a flat set of public fields that outside code reads and writes directly,
 * since the class has no methods or properties of its own. Creating an instance allocates only a
 * 128-entry ushort array and six TextStyle2 objects. Every other field starts at its type's
 * default value until a caller assigns it. With nullable analysis disabled, the string and other
 * reference fields may hold null without compiler warnings.
 */
#nullable disable

/// <summary>
/// Sealed and internal, so it cannot be subclassed and is visible only inside its own assembly.
/// There is no explicit constructor, so the field initializers below run in declaration order
/// whenever an instance is created.
/// </summary>
internal sealed class RecordSet2
{
	/// <summary>
	/// Unsigned 32-bit fields hold 0 to 4294967295 and start at 0. Assigning a negative or larger
	/// value needs an explicit cast, which wraps in an unchecked context, so -1 becomes 4294967295.
	/// </summary>
	public uint UInt01;
	public uint UInt02;
	public uint UInt03;
	/// <summary>
	/// Char fields start as '\0', not a space, so code that prints or compares them should expect
	/// that character on a fresh record.
	/// </summary>
	public char Char01;
	/// <summary>
	/// ULong01 is the only 64-bit unsigned field, holding 0 to 18446744073709551615.
	/// </summary>
	public ulong ULong01;
	public char Char02;
	/// <summary>
	/// Ushort fields hold 0 to 65535. Arithmetic on them produces int, so storing a result back
	/// needs a cast that wraps, for example (ushort)(65535 + 1) gives 0.
	/// </summary>
	public ushort UShort01;
	/// <summary>
	/// Double fields start at 0.0 and can also hold NaN or infinity, which compare unequal or
	/// unordered in ways a plain range check can miss.
	/// </summary>
	public double Real01;
	public double Real02;
	public double Real03;
	public double Real04;
	/// <summary>
	/// String fields have no initializer, so each is null on a new record, and a method call on one
	/// before assignment throws NullReferenceException.
	/// </summary>
	public string Text01;
	public string Text02;
	public string Text03;
	public string Text04;
	public uint UInt04;
	public uint UInt05;
	public ushort UShort02;
	/// <summary>
	/// Frame2, ScaledSample, Vector33 and Point2D3 fields get no initializer here, so each starts
	/// at its type's default value until assigned.
	/// </summary>
	public Frame2 FrameSlot01;
	public char Char03;
	public char Char04;
	public char Char05;
	public char Char06;
	public char Char07;
	public char Char08;
	public char Char09;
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
	public ushort UShort03;
	public ushort UShort04;
	public ushort UShort05;
	public ushort UShort06;
	public ushort UShort07;
	public ushort UShort08;
	public ushort UShort09;
	public ushort UShort10;
	public ushort UShort11;
	public ushort UShort12;
	public ushort UShort13;
	public ushort UShort14;
	public ushort UShort15;
	public ushort UShort16;
	public uint UInt06;
	public uint UInt07;
	public uint UInt08;
	public ushort UShort17;
	public ushort UShort18;
	public ushort UShort19;
	public ushort UShort20;
	public ushort UShort21;
	public ushort UShort22;
	public ushort UShort23;
	public ushort UShort24;
	public ushort UShort25;
	public ushort UShort26;
	public ushort UShort27;
	public ushort UShort28;
	public ushort UShort29;
	public ushort UShort30;
	public ushort UShort31;
	public ushort UShort32;
	public ushort UShort33;
	public ushort UShort34;
	public ushort UShort35;
	public uint UInt09;
	public double Real05;
	public double Real06;
	public double Real07;
	public double Real08;
	public double Real09;
	public double Real10;
	public double Real11;
	public double Real12;
	public double Real13;
	public double Real14;
	public double Real15;
	public double Real16;
	public double Real17;
	public double Real18;
	public double Real19;
	public double Real20;
	public double Real21;
	public double Real22;
	public double Real23;
	public double Real24;
	public double Real25;
	public string Text05;
	/// <summary>
	/// SegmentA through SegmentF are not declared in one run: UInt10 to UInt12 sit between SegmentD
	/// and SegmentE. Code that walks fields in declaration order sees them interleaved.
	/// </summary>
	public ScaledSample SegmentA;
	public ScaledSample SegmentB;
	public ScaledSample SegmentC;
	public ScaledSample SegmentD;
	public uint UInt10;
	public uint UInt11;
	public uint UInt12;
	public ScaledSample SegmentE;
	public ScaledSample SegmentF;
	public ushort UShort36;
	public Frame2 FrameA;
	public Frame2 FrameB;
	public Frame2 FrameC;
	public Frame2 FrameD;
	public Frame2 FrameE;
	public Frame2 FrameF;
	public Frame2 FrameG;
	public double Real26;
	public Vector33 HeaderA;
	public Vector33 HeaderB;
	public Vector33 HeaderC;
	public Point2D3 BlockA;
	public Point2D3 BlockB;
	public double Real27;
	public Vector33 HeaderD;
	public Vector33 HeaderE;
	public Vector33 HeaderF;
	public Frame2 FrameH;
	public Frame2 FrameI;
	public Frame2 FrameJ;
	public ushort UShort37;
	public Vector33 HeaderG;
	public Vector33 HeaderH;
	public Vector33 HeaderI;
	public Vector33 HeaderJ;
	public Vector33 HeaderK;
	public Vector33 HeaderL;
	public Vector33 HeaderM;
	public Vector33 HeaderN;
	public Vector33 HeaderO;
	public Vector33 HeaderP;
	public Vector33 HeaderQ;
	public Point2D3 BlockC;
	public Point2D3 BlockD;
	public Point2D3 BlockE;
	public double Real28;
	public double Real29;
	public ushort UShort38;
	public Point2D3 BlockF;
	public Point2D3 BlockG;
	public double Real30;
	public ushort UShort39;
	public ushort UShort40;
	public ushort UShort41;
	public Point2D3 BlockH;
	public Vector33 HeaderR;
	public Vector33 HeaderS;
	public Vector33 HeaderT;
	public Frame2 FrameK;
	public Frame2 FrameL;
	public ushort UShort42;
	public Frame2 FrameM;
	public Vector33 HeaderU;
	public Vector33 HeaderV;
	public Vector33 HeaderW;
	public Vector33 HeaderX;
	public Vector33 HeaderY;
	public Vector33 HeaderZ;
	public string Text06;
	public string Text07;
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

	/// <summary>
	/// Allocated with exactly 128 entries, all 0, so valid indexes are 0 to 127, and index 128
	/// throws IndexOutOfRangeException. Because the field is public and not readonly, a caller can
	/// swap in an array of another length or null, so a length of 128 holds only until such an
	/// assignment.
	/// </summary>
	public ushort[] UShortTable = new ushort[128];

	public ushort UShort43;
	public ushort UShort44;
	public char Char41;
	public char Char42;

	/// <summary>
	/// Each record creates its own TextStyle2 here, so two records never share Table01 unless a
	/// caller assigns the same object to both. The field is not readonly, so it can be replaced or
	/// set to null later.
	/// </summary>
	public TextStyle2 Table01 = new TextStyle2();

	public ushort UShort45;
	public ushort UShort46;
	public ushort UShort47;

	/// <summary>
	/// Table02 is created with its own TextStyle2 instance, like Table01, and is declared apart
	/// from Table03 to Table06 with fields in between.
	/// </summary>
	public TextStyle2 Table02 = new TextStyle2();

	public char Char43;

	/// <summary>
	/// Table03 through Table06 each get a separate new TextStyle2 when the record is built, in this
	/// order after Table01 and Table02.
	/// </summary>
	public TextStyle2 Table03 = new TextStyle2();
	public TextStyle2 Table04 = new TextStyle2();
	public TextStyle2 Table05 = new TextStyle2();
	public TextStyle2 Table06 = new TextStyle2();

	public ushort UShort48;
	public ushort UShort49;
	public ushort UShort50;
	public ushort UShort51;
	public ushort UShort52;
	public ushort UShort53;
	public ushort UShort54;
	public ushort UShort55;
	public ushort UShort56;
	public ushort UShort57;
	public Frame2 FrameN;
	public double Real31;
	public double Real32;
	public double Real33;
	public double Real34;
	public double Real35;
	public double Real36;
	public double Real37;
	public double Real38;
	public double Real39;
	public double Real40;
	public double Real41;
	public ushort UShort58;
	public ushort UShort59;
	public ushort UShort60;
	public double Real42;
	public double Real43;
	public double Real44;
	public double Real45;
	public double Real46;
	public double Real47;
	public double Real48;
	public double Real49;
	public string Text08;
	public string Text09;
	public string Text10;
	public string Text11;
	public string Text12;
	public double Real50;
	public ushort UShort61;
	public ushort UShort62;
	public ushort UShort63;
	public ushort UShort64;
	public ushort UShort65;
	public ushort UShort66;
	public ushort UShort67;
	public ushort UShort68;
	public ushort UShort69;
	public ushort UShort70;
	public ushort UShort71;
	public char Char44;
	public char Char45;
	public double Real51;
	public string Text13;
	public double Real52;
	public string Text14;

	public Frame2 FrameO;
	public Frame2 FrameP;
	public Frame2 FrameQ;
	public Frame2 FrameR;
	public Frame2 FrameS;
	public Frame2 FrameT;
	public Frame2 FrameU;

	/// <summary>
	/// Short01 and Short02 are signed 16-bit fields, range -32768 to 32767. Copying them into a
	/// ushort field needs a cast that turns negatives into large values, so -1 becomes 65535.
	/// </summary>
	public short Short01;
	public short Short02;

	public Frame2 FrameV;
	public Frame2 FrameW;
	public Frame2 FrameX;
	public Frame2 FrameY;
	public Frame2 FrameZ;
	public Frame2 FrameAA;
	public Frame2 FrameAB;
	public Frame2 FrameAC;
	public Frame2 FrameAD;
	public Frame2 FrameAE;
	public Frame2 FrameAF;
	public Frame2 FrameAG;
	public Frame2 FrameAH;

	public ushort UShort72;
	public ushort UShort73;

	public string Text15;
	public string Text16;

	public Frame2 FrameAI;
	public Frame2 FrameAJ;
	public Frame2 FrameAK;
	public Frame2 FrameAL;
	public Frame2 FrameAM;
	public Frame2 FrameAN;
	public Frame2 FrameAO;
	public Frame2 FrameAP;
	public uint UInt13;
	/// <summary>
	/// Short03 is signed like Short01 and Short02, unlike the nearby ushort fields.
	/// </summary>
	public short Short03;
	public char Char46;
	public char Char47;
	public char Char48;
	public char Char49;
	public char Char50;
	public char Char51;
	public char Char52;
	public ushort UShort74;
	public ushort UShort75;
	public Frame2 FrameAQ;
	public string Text17;
	public string Text18;
	public char Char53;
	public char Char54;
	public char Char55;
	public char Char56;
	public char Char57;
	public char Char58;
	public ushort UShort76;
	public ushort UShort77;
	public char Char59;
	public char Char60;
	public string Text19;
	public Frame2 FrameAR;
	public Frame2 FrameAS;
	public Frame2 FrameAT;
	public Frame2 FrameAU;
	public Frame2 FrameAV;
	public char Char61;
	public uint UInt14;
	public uint UInt15;
	public double Real53;
	public double Real54;
	public double Real55;
	public double Real56;
	public double Real57;
	public double Real58;
	public char Char62;
	public char Char63;
	public double Real59;
	public double Real60;
	public double Real61;
	public double Real62;
	public double Real63;
	public double Real64;
	public ushort UShort78;
	public char Char64;
	public double Real65;
	public double Real66;
	public double Real67;
	public uint UInt16;
	public char Char65;
	public char Char66;
	public char Char67;
	public char Char68;
	public char Char69;
	public Frame2 FrameAW;
	public Frame2 FrameAX;
	public Frame2 FrameAY;
	public char Char70;
	public double Real68;
	public ushort UShort79;
	public ushort UShort80;
	public ushort UShort81;
	public ushort UShort82;
	public uint UInt17;
	public ushort UShort83;
	public ushort UShort84;
	public double Real69;
	public double Real70;
	public char Char71;
	public uint UInt18;
	public uint UInt19;
	public ushort UShort85;
	public ushort UShort86;
	/// <summary>
	/// Short04 is signed 16-bit and starts at 0, like the other short fields.
	/// </summary>
	public short Short04;
	public char Char72;
	public ushort UShort87;
	/// <summary>
	/// Real71 is the last declared field and, like every double without an initializer, starts at
	/// 0.0.
	/// </summary>
	public double Real71;
}
