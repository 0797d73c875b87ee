/*
 * Declares plain data layouts and small interfaces that other code fills, passes and reads, with
 * no logic of its own. Sequential structs keep their members in declaration order, and explicit
 * ones overlay several views on the same bytes at fixed offsets, so a reader must know which view
 * was last written. The two interfaces that return values hand back a stream, a serializer, an
 * encoding, a version or a looked-up integer, while IContentStream also takes streams back through
 * ReleaseStream. Struct fields carry DebuggerBrowsable(Never), so debugger variable windows do not
 * list them.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;


/// <summary>
/// Because the interface inherits IDisposable, holders can put an implementation in a using block,
/// and the type's own DisposeChain members come in through IDisposableChain.
/// </summary>
[ProxyStub(typeof(DocumentProvider))]
internal interface IContentStream : IDisposableChain, IDisposable
{
	/// <summary>
	/// The returned stream is separate from the source argument, so callers should not assume the
	/// result is the same object they passed in.
	/// </summary>
	System.IO.Stream OpenStream(ContentKind kind, string name, System.IO.Stream source);

	/// <summary>
	/// Takes back a System.IO.Stream, which pairs naturally with streams produced by OpenStream on
	/// the same instance.
	/// </summary>
	void ReleaseStream(System.IO.Stream stream);
}

/// <summary>
/// Sequential layout fixes member order in memory, so reordering or inserting fields shifts every
/// later offset for any code that reads this struct as raw bytes.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct SurfaceDescription
{
	/// <summary>
	/// With DebuggerBrowsableState.Never the field is hidden from debugger watch and locals views,
	/// though code can still read and write it normally.
	/// </summary>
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

/// <summary>
/// Sequential layout, so field order here defines the byte layout that consumers depend on.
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

	/// <summary>
	/// nint is pointer-sized, 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets of
	/// Sampling, Scale and Palette after it differ between the two.
	/// </summary>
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
/// Explicit layout lets several fields start at the same offset; the variants at offset 8 share
/// storage, so writing one overwrites the others and reading a different one reinterprets those
/// bytes.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct ValueUnion
{
	/// <summary>
	/// Handle starts at offset 0, and Error is placed at offset 4 by its own FieldOffset rather
	/// than by Handle's size.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(0)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;

	[global::System.Runtime.InteropServices.FieldOffset(4)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ErrorCode2 Error;

	/// <summary>
	/// This is the first of the overlapping variants at offset 8; the struct's total size is at
	/// least 8 plus the largest of them, and with Bounds2 at 20 bytes that is at least 28.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.OverlayPair Color;

	/// <summary>
	/// Text uses ValueUnion2.Dimensions2, a different type from the nested ValueUnion.Dimensions2
	/// used by the Dimensions field below, despite the shared simple name.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.Dimensions2 Text;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion2.ComponentQuad Buffer;

	/// <summary>
	/// Dimensions overlays 12 bytes at offset 8: Width at 8, Height at 12, Depth at 16.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion.Dimensions2 Dimensions;

	/// <summary>
	/// Bounds overlays the same start as Dimensions, so Bounds.Left, Top and Right alias
	/// Dimensions.Width, Height and Depth; setting Dimensions.Width to 640 makes Bounds.Left read
	/// 640.
	/// </summary>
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
	/// Three consecutive ints, 12 bytes, used only through the Dimensions field of the enclosing
	/// union.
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

	/// <summary>
	/// Five consecutive ints, 20 bytes, the largest layout whose size is visible among the offset-8
	/// variants.
	/// </summary>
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
/// Sequential layout: Primary, Secondary and Tertiary come first in that order and Space follows
/// them, so reordering them changes which bytes each name maps to.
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
/// Two corner points stored as X1, Y1, X2, Y2 ahead of Alignment; nothing here orders them, so X1
/// may exceed X2 unless the code that fills the struct enforces it.
/// </summary>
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
/// Handle, Table and Buffer sit at fixed offsets 0, 4 and 8, and the six variants from offset 12
/// onward all overlap, so only the one written last holds meaningful data.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
internal struct MeasureUnion
{
	[global::System.Runtime.InteropServices.FieldOffset(0)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorValue3 Handle;

	/// <summary>
	/// Table is pinned at offset 4 by FieldOffset and Buffer at offset 8, each independent of the
	/// size of the field before it.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(4)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public LookupTable Table;

	[global::System.Runtime.InteropServices.FieldOffset(8)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public AuxiliaryBuffer Buffer;

	/// <summary>
	/// Selector.Value, Count.Total and Position.Rank all occupy the same 4 bytes at offset 12,
	/// which also hold Offsets.Offset, Extent.Width and Size.X.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.Index Selector;

	/// <summary>
	/// Offsets and Extent both span offsets 12 to 23, so Offsets.Stride aliases Extent.Height and
	/// Offsets.Length aliases Extent.Depth.
	/// </summary>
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

	/// <summary>
	/// Size covers only offsets 12 to 19: after writing Size.X = 5 and Size.Y = 7, Extent reads
	/// Width 5 and Height 7 while Depth keeps whatever bytes were at offset 20.
	/// </summary>
	[global::System.Runtime.InteropServices.FieldOffset(12)]
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public MeasureUnion.PairInt Size;

	/// <summary>
	/// An 8-byte pair, the smallest multi-field variant, so writing it leaves bytes from offset 20
	/// of the enclosing union untouched.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	public struct PairInt
	{
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int X;

		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Y;
	}

	/// <summary>
	/// Twelve bytes, matching OffsetTriple field for field, so the enclosing union is at least 24
	/// bytes.
	/// </summary>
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

	/// <summary>
	/// A single-int wrapper; Index, Counter and Ordinal2 have the same 4-byte layout and differ
	/// only in their field names.
	/// </summary>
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

/// <summary>
/// Exposes an encoding, a 16-bit version number and an integer-to-integer lookup; nothing in the
/// interface ties Lookup's result to the version or encoding.
/// </summary>
internal interface IVersionedSource
{
	EncodingKind GetEncoding();

	ushort GetVersion();

	/// <summary>
	/// The result is a plain int with no separate success flag, so implementations define
	/// themselves what a missing key returns.
	/// </summary>
	int Lookup(int key);
}

/// <summary>
/// Five ints laid out sequentially, 20 bytes in total, with Weight placed after the four edges.
/// </summary>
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

/// <summary>
/// The return value of this method carries the MaybeNull attribute, so a null result is part of
/// its declared contract.
/// </summary>
internal interface IAnnotationRenderer
{
	/// <summary>
	/// Callers must test the returned IBlobSerializer for null before using it, since nullable flow
	/// analysis treats it as possibly null at every call site.
	/// </summary>
	[return: MaybeNull]
	IBlobSerializer RenderAnnotations(EndMarker marker, IReadOnlyList<Expression2> annotations);
}

/// <summary>
/// The four edge ints fill the first 16 bytes, and the remaining members follow in declaration
/// order, so changing that order moves Handle and everything after it.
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

	/// <summary>
	/// Handle's offset is fixed by the four ints before it, whatever ColorValue3's own size is.
	/// </summary>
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
/// With no StructLayout attribute, C# still lays out this struct sequentially by default, so field
/// order matters here as well.
/// </summary>
internal struct MemoryRegion
{
	/// <summary>
	/// BaseAddress, Allocation and Commit are IntPtr and change size with process bitness, which
	/// moves the offsets of RegionSize, State and Attributes between 32- and 64-bit runs.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::System.IntPtr BaseAddress;

	/// <summary>
	/// RegionSize is a 32-bit uint on every platform, so it cannot describe a region of 4 GiB or
	/// more.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint RegionSize;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::System.IntPtr Allocation;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public global::System.IntPtr Commit;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint State;

	/// <summary>
	/// Attributes reuses the Alignment type that PaintRegion also stores.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public Alignment Attributes;
}
