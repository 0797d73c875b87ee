using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// Sequential layout keeps the fields in declaration order in memory, so reordering, adding or
/// removing a field changes the native layout that anything marshalling this struct relies on.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct SessionRecord
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public System.Guid Id;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Flags;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Mode;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;
}

/// <summary>
/// Members are called through the proxy named in the attribute, so a signature change here has to
/// be matched there.
/// </summary>
[ProxyStub(typeof(DocumentProvider))]
internal interface IContentStream : IDisposableChain, IDisposable
{
	/// <summary>
	/// The returned stream is handed back through ReleaseStream rather than disposed directly, so
	/// both methods have to stay paired.
	/// </summary>
	System.IO.Stream OpenStream(ContentKind kind, string name, System.IO.Stream source);

	void ReleaseStream(System.IO.Stream stream);
}

/// <summary>
/// The entry points are bound by name at the first call, so a missing export in dxgi.dll only
/// surfaces then, as an EntryPointNotFoundException.
/// </summary>
internal static class DxgiNative
{
	/// <summary>
	/// Both pointers are passed straight to native code: riid has to point to an interface GUID,
	/// and factory to writable storage for the returned interface pointer. The int result is an
	/// HRESULT, where a negative value means failure.
	/// </summary>
	[global::System.Runtime.InteropServices.DllImport("dxgi.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CreateDXGIFactory1")]
	private static extern unsafe int CreateFactory1(void* riid, void* factory);

	/// <summary>
	/// Same contract as CreateFactory1, with an extra leading flags argument passed through
	/// unchanged.
	/// </summary>
	[global::System.Runtime.InteropServices.DllImport("dxgi.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CreateDXGIFactory2")]
	private static extern unsafe int CreateFactory2(int flags, void* riid, void* factory);
}

/// <summary>
/// Sequential layout with Unicode charset; field order here is the marshalled order, so any change
/// shifts every later field.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct SurfaceDescription
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Width;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Height;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public BitmapInfo Format;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorProfile Profile;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MatrixTransform Transform;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public NativeBool Sampling;
}

internal interface IDescribable
{
	string GetName();

	FourCcChunk GetChannels();
}

/// <summary>
/// Field order defines the marshalled layout. Window is pointer-sized (nint), so the struct's size
/// and later offsets differ between 32- and 64-bit processes.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct ProcessWindowInfo
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public Item Style;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public IntPair Binding;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResultCode Result;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Flags;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public nint Window;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public NativeBool Sampling;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ScaleFactor Scale;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public PaletteEntry Palette;
}

/// <summary>
/// Explicit layout: Handle starts at 0 and Error at 4, and every remaining field starts at offset
/// 8. The fields from offset 8 on share the same bytes, so only one of them holds a meaningful
/// value at a time.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct ValueUnion
{
	/// <summary>
	/// This offset and the one below are fixed, so Handle must not grow past 4 bytes or it will
	/// overlap Error.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(0)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;

	[global::System.Runtime.InteropServices.FieldOffset(4)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ErrorCode2 Error;

	/// <summary>
	/// All views from here down alias one region starting at 8. Writing any one of them overwrites
	/// the others, and reading a view other than the one last written reinterprets those bytes.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.OverlayPair Color;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.Dimensions2 Text;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.ComponentQuad Buffer;

	/// <summary>
	/// This uses the nested Dimensions2 of this struct, not ValueUnion2.Dimensions2 used by Text;
	/// both share offset 8.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion.Dimensions2 Dimensions;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion.Bounds2 Bounds;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.SingleValue Scalar;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.PointPair Number;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.CoordPair Pointer;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.OffsetPair Flag;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.BoundsRecord Byte;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.HeaderRecord Real;

	/// <summary>
	/// Nested views laid out sequentially from offset 8 of the enclosing union; their size adds to
	/// the union's size only where they are the largest member.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct Dimensions2
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Width;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Height;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Depth;
	}

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct Bounds2
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Left;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Top;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Right;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Bottom;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Layer;
	}
}

/// <summary>
/// Sequential layout: the three descriptors come first in the order declared, then Space.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct ColorMatrix
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public LayerDescriptor Primary;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public LayerDescriptor Secondary;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public LayerDescriptor Tertiary;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorSpace2 Space;
}

/// <summary>
/// Values start at 1, so default(ColorMode), which is 0, is not a named member; code reading an
/// uninitialised field sees neither Coloured nor Uncoloured. Uncoloured is implicitly 2.
/// </summary>
internal enum ColorMode : byte
{
	Coloured = 1,

	Uncoloured
}

[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct PaintRegion
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int X1;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Y1;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int X2;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Y2;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public Alignment Alignment;
}

/// <summary>
/// Flag values are single bits, so channels combine with bitwise OR. All equals 0xF, the union of
/// the four bits; a value of 0 means no channel.
/// </summary>
[global::System.Flags]
internal enum ColorChannels : byte
{
	Red = 1,
	Green = 2,
	Blue = 4,
	Alpha = 8,
	/// <summary>
	/// Stays equal to Red | Green | Blue | Alpha; a new channel bit would need to be added here as
	/// well.
	/// </summary>
	All = 0xF
}

[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct LayoutBounds
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Left;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Top;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Width;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Height;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Padding;
}

internal interface ITransformer
{
	Expression2 Transform(PageKey key, Expression2 source);
}

internal interface IItemProvider : IItemProvider2
{
	IReadOnlyList<IDataTransform> GetItems(PropertyMap properties, IBlobCompiler compiler);
}

internal interface IStreamWriter
{
	void WriteTo(System.IO.Stream stream);
}

/// <summary>
/// Explicit layout: Handle at 0, Table at 4, Buffer at 8, and every field from offset 12 on aliases
/// the same bytes. Only the view last written holds meaningful data.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct MeasureUnion
{
	[global::System.Runtime.InteropServices.FieldOffset(0)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;

	[global::System.Runtime.InteropServices.FieldOffset(4)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public LookupTable Table;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public AuxiliaryBuffer Buffer;

	/// <summary>
	/// Selector, Offsets, Count, Extent, Position and Size all overlap from offset 12. Index,
	/// Counter and Ordinal2 each cover only the first int of that region.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.Index Selector;

	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.OffsetTriple Offsets;

	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.Counter Count;

	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.DimensionTriple Extent;

	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.Ordinal2 Position;

	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.PairInt Size;

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct PairInt
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int X;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Y;
	}

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct DimensionTriple
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Width;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Height;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Depth;
	}

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct Index
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Value;
	}

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct Counter
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Total;
	}

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct Ordinal2
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Rank;
	}

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct OffsetTriple
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Offset;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Stride;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Length;
	}
}

[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct TimestampBlock
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Start;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public long End;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Elapsed;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Stamp;
}

/// <summary>
/// No StructLayout attribute is given, but C# structs default to sequential layout, so field order
/// still fixes the layout. The two short fields sit between ints, which may insert padding after
/// Minor.
/// </summary>
internal struct PrinterSettings2
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Width;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Height;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Depth;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public short Major;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public short Minor;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Columns;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Rows;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Planes;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Frames;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Lines;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Bytes;
}

/// <summary>
/// Values are implicit: Butt is 0, Round 1, ProjectingSquare 2. Reordering changes any stored or
/// written numeric value.
/// </summary>
internal enum LineCap
{
	Butt,
	Round,
	ProjectingSquare
}

/// <summary>
/// Implicit values Miter 0, Round 1, Bevel 2. The order carries the meaning wherever the numeric
/// value is emitted.
/// </summary>
internal enum LineJoin
{
	Miter,
	Round,
	Bevel
}

internal interface IVersionedSource
{
	EncodingKind GetEncoding();

	ushort GetVersion();

	int Lookup(int key);
}

/// <summary>
/// Byte-sized, with explicit values 0 and 1; other byte values are representable but unnamed.
/// </summary>
internal enum InterlaceMethod : byte
{
	None = 0,
	Adam7 = 1
}

[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct Margins2
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Left;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Top;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Right;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Bottom;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Weight;
}

internal interface ILabelled : IIntValueHolder
{
	string GetLabel();

	void SetLabel(string label);

	string GetCaption();

	void SetCaption(string caption);
}

/// <summary>
/// Members have implicit ordinals from PushButton 0 to Unknown 9. Inserting a member before Unknown
/// renumbers every member that follows it.
/// </summary>
internal enum FormFieldKind
{
	PushButton,
	Checkboxes,
	Checkbox,
	RadioButtons,
	RadioButton,
	Text,
	ComboBox,
	ListBox,
	Signature,
	Unknown
}

/// <summary>
/// The AllowNull attribute is placed on this method, so a null result is part of its declared
/// contract.
/// </summary>
internal interface IAnnotationRenderer
{
	[AllowNull]
	IBlobSerializer RenderAnnotations(EndMarker marker, IReadOnlyList<Expression2> annotations);
}

/// <summary>
/// Three GUIDs first, then ints, then two shorts; the trailing shorts may leave tail padding. Field
/// order is the marshalled order.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct AdapterDescription
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public System.Guid ClassId;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public System.Guid InterfaceId;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public System.Guid ProvisionId;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Flags;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Capacity;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Count;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Index;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Offset;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Size;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Length;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Limit;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Mode;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Level;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Priority;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Timeout;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public short Major;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public short Minor;
}

internal interface IEntrySource
{
	System.Collections.Generic.IEnumerable<FormField> EnumerateEntries();
}

/// <summary>
/// Sequential layout; the four int edges come first, followed by the handle and the four buffer
/// fields, in this order.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct DocumentState
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Left;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Top;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Right;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Bottom;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public BufferUsage Connection;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public BufferAccess Token;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public BufferMode Timer;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public BufferLock Context;
}

/// <summary>
/// Declares no explicit layout, so the default sequential layout applies. BaseAddress, Allocation
/// and Commit are pointer-sized while RegionSize and State are 32-bit, so the offsets differ
/// between 32- and 64-bit processes.
/// </summary>
internal struct MemoryRegion
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::System.IntPtr BaseAddress;

	/// <summary>
	/// Declared uint, so a region size above uint.MaxValue cannot be represented in this field.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint RegionSize;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::System.IntPtr Allocation;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::System.IntPtr Commit;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint State;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public Alignment Attributes;
}
