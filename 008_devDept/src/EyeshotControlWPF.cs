/*
 * Declares plain value types, enumerations, two interfaces and a delegate that carry drawing,
 * layout, shading and stream-writing data. None of them holds logic, so each struct is filled
 * field by field and, being a value type, is copied whenever it is assigned or passed by value.
 * Several enums start at 1, so their zero default names no member.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;

internal struct FrameState
{
	public int Width;

	public int Height;

	public Brush2 Primary;

	public RawBool Secondary;

	public Brush2 Tertiary;
}
internal struct ContextHandles
{
	public OwnerRef Owner;

	public int Mode;

	public int Flags;

	public IntPtr Handle;

	public int HandleSize;

	public IntPtr Data;

	public int DataSize;
}
internal struct PixelPair
{
	public int X;

	public int Y;
}
/// <summary>
/// Byte-backed and starting at 1, so Shading is 2 and default(PatternKind) is 0, which matches no
/// member.
/// </summary>
internal enum PatternKind : byte
{
	Tiling = 1,

	Shading
}
/// <summary>
/// Numbering starts at 0, so Image is the default value.
/// </summary>
internal enum XObjectKind
{
	Image,

	Form,

	PostScript
}
internal enum LineCapStyle
{
	Butt,

	Round,

	ProjectingSquare
}
internal enum CharacterEncoding
{
	Unicode,

	Macintosh,

	Iso,

	Windows
}
/// <summary>
/// Eleven separate long slots, Offset0 to Offset10, rather than an array, so the struct has a fixed
/// size of 88 bytes.
/// </summary>
internal struct OffsetTable
{
	public long Offset0;

	public long Offset1;

	public long Offset2;

	public long Offset3;

	public long Offset4;

	public long Offset5;

	public long Offset6;

	public long Offset7;

	public long Offset8;

	public long Offset9;

	public long Offset10;
}
internal struct LinkedEntry2
{
	public RawBool Handle;

	public int Index;
}
internal struct ValueHolder3
{
	public RawBool Handle;
}
/// <summary>
/// Width and Height are stored next to the four edges, and nothing here keeps them equal to Right
/// minus Left or Bottom minus Top.
/// </summary>
internal struct ViewportRect
{
	public int Left;

	public int Top;

	public int Right;

	public int Bottom;

	public int Width;

	public int Height;
}
internal struct DrawState
{
	public OwnerRef Device;

	public int Flags;

	public int Mode;

	public int Kind;

	public int Width;

	public int Height;

	public int Stride;

	public int Depth;

	public int Count;

	public int Format;

	public IntPtr Data;

	public int DataSize;

	public RawBool Handle;

	public TripleOffset Extent;
}
internal struct ChunkRecordHeader
{
	public int Type;

	public int Size;

	public int Flags;

	public long Position;
}
/// <summary>
/// Sequential layout with Pack = 4 keeps the sixteen floats in declared order, M11 through M44, in
/// one contiguous 64-byte block (16 × 4).
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
internal struct Matrix4Data
{
	public float M11;

	public float M12;

	public float M13;

	public float M14;

	public float M21;

	public float M22;

	public float M23;

	public float M24;

	public float M31;

	public float M32;

	public float M33;

	public float M34;

	public float M41;

	public float M42;

	public float M43;

	public float M44;
}
internal struct ShadingParams
{
	public int Kind;

	public int Flags;

	public int Count;

	public float Value;
}
/// <summary>
/// Values run from 1 (FunctionBased) to 7 (TensorProductPatch), so a zero byte matches no member.
/// </summary>
internal enum ShadingType : byte
{
	FunctionBased = 1,

	Axial,

	Radial,

	FreeFormGouraud,

	LatticeFormGouraud,

	CoonsPatch,

	TensorProductPatch
}
/// <summary>
/// Members are 1 to 3, so the zero default is none of them.
/// </summary>
internal enum DistortionMode : byte
{
	ConstantSpacing = 1,

	NoDistortion,

	ConstantSpacingFasterTiling
}
/// <summary>
/// Explicit layout puts Header at offset 0 and Scalar at offset 4, while every later field starts
/// at offset 8 and shares the same bytes. Writing Triple.Low changes IntField.Value, Single.Value
/// and PairIntField.Lo too. The three-int views reach offset 20.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct ValueUnion3
{
	[System.Runtime.InteropServices.FieldOffset(0)]
	public BlockHeader Header;

	[System.Runtime.InteropServices.FieldOffset(4)]
	public Counter Scalar;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public OverlapPair Pair;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public OtherInt Single;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public TripleInt Triple;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public IntValue IntField;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public TriInt TriIntField;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public SingleInt SingleIntField;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public PairInt PairIntField;

	[System.Runtime.InteropServices.FieldOffset(8)]
	public TripleIndex IndexField;

	public struct IntValue
	{
		public int Value;
	}

	public struct TripleInt
	{
		public int Low;

		public int Mid;

		public int High;
	}

	public struct TripleIndex
	{
		public int First;

		public int Second;

		public int Third;
	}

	public struct SingleInt
	{
		public int Value;
	}

	public struct OtherInt
	{
		public int Value;
	}

	public struct PairInt
	{
		public int Lo;

		public int Hi;
	}

	/// <summary>
	/// Whole and Alias share bytes 0 to 3, and Upper and UpperAlias share bytes 4 to 7, so setting
	/// one of a pair also changes its alias.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
	public struct OverlapPair
	{
		[System.Runtime.InteropServices.FieldOffset(0)]
		public int Whole;

		[System.Runtime.InteropServices.FieldOffset(0)]
		public int Alias;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public int Upper;

		[System.Runtime.InteropServices.FieldOffset(4)]
		public int UpperAlias;
	}

	public struct TriInt
	{
		public int Alpha;

		public int Beta;

		public int Gamma;
	}
}
internal struct TagBlock
{
	public int Tag;
}
/// <summary>
/// Resolve maps an identifier and a read-only list of argument expressions to an ExportBase.
/// </summary>
internal interface IResolver
{
	[Display]
	ExportBase Resolve(Identifier2 identifier, IReadOnlyList<Expression2> arguments);
}
/// <summary>
/// The only member has value 0, so a default CompressionMethod is DeflateWithSlidingWindow.
/// </summary>
internal enum CompressionMethod : byte
{
	DeflateWithSlidingWindow
}
/// <summary>
/// Each method takes its target stream as a parameter. WriteMap also takes a nullable info key next
/// to the root key.
/// </summary>
internal interface IWriter
{
	void WriteItem(Expression2 item, System.IO.Stream stream);

	void WriteBlock(long position, int length, byte[] data, System.IO.Stream stream);

	void WriteMap(IReadOnlyDictionary<NodeKey, long> offsets, NodeKey root, System.IO.Stream stream, NodeKey? info);
}
internal struct LayoutInfo
{
	public int Version;

	public int Revision;

	public int Flags;

	public int Offset;

	public int Length;
}
/// <summary>
/// Starts at 1, so Type1 is 1 and Type2 is 2.
/// </summary>
internal enum FontFormat
{
	Type1 = 1,

	Type2
}
internal struct ImageRef
{
	public int Index;

	public Brush2 Brush;

	public int Flags;
}
internal struct NativeHandleRef
{
	public IntPtr Handle;

	public SharpDX.PointerSize Owner;
}
/// <summary>
/// Receives Eyeshot's DrawSceneParams for one scene draw.
/// </summary>
internal delegate void DrawSceneHandler(devDept.Eyeshot.Environment.DrawSceneParams parameters);
internal struct TripleOffset
{
	public int X;

	public int Y;

	public int Z;
}
internal struct TripleCounter
{
	public int First;

	public int Second;

	public int Third;
}
internal struct FloatPair
{
	public float Width;

	public float Height;
}
