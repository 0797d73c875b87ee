/*
 * Declares fixed-layout value types for exchanging data with code that reads memory by byte
 * offset, plus one interface for reading indexed metadata. PayloadUnion and HandleUnion2 use
 * explicit offsets, so several fields share the same bytes and one block of memory can be read
 * through whichever view matches what was written. The other structs use sequential layout, so
 * their fields sit in declaration order. The types only hold data, and a caller must know which
 * overlapping view is currently valid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;


#nullable disable
#pragma warning disable 465, 649, 1591

/// <summary>
/// Result starts at offset 0 and Code at offset 4, while all six payload views start at offset 8,
/// so writing one view overwrites the others. For example, after setting Vector to X=5, Y=6, Z=7,
/// the fields Triple.First, Coords.Left, SingleValue.Value, IdValue.Id and Dimensions.Width all
/// read 5, and Triple.Second, Coords.Top and Dimensions.Height read 6.
/// </summary>
[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct PayloadUnion
{
  [FieldOffset(0)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Result;
  [FieldOffset(4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public StatusCode Code;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.DimensionRecord Dimensions;
  /// <summary>
  /// SingleValue and IdValue cover only the first four bytes of the payload, so reading either
  /// after a three-int view was written returns only that view's first value.
  /// </summary>
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.IntBox SingleValue;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.TripleRecord Triple;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.IdHolder IdValue;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.VectorRecord Vector;
  [FieldOffset(8)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public PayloadUnion.CoordRecord Coords;

  /// <summary>
  /// Sequential layout fixes the order Width, Height, Format, so Width and Height alias the first
  /// two ints of the sibling views, and Format lines up with their third int.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct DimensionRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Width;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Height;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public SizeRecord Format;
  }

  /// <summary>
  /// VectorRecord, TripleRecord and CoordRecord have the same shape of three ints, so they are
  /// interchangeable readings of the same twelve bytes; pick the one that matches whatever filled
  /// the union.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct VectorRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Z;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct IntBox
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Value;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct IdHolder
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct TripleRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Third;
  }

  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct CoordRecord
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Depth;
  }
}

/// <summary>
/// Field order defines the memory layout, so reordering, removing or inserting a field shifts the
/// offset of every later field and breaks any code that reads this struct by offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ProgramStateDescriptor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int X;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Y;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPair Tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferUsage Color;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferAccess DepthValue;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferMode Stencil;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferLock Format;
}

/// <summary>
/// Pointer and Reference both start at offset 4 and overlap completely, so only the one that was
/// last written holds meaningful data.
/// </summary>
[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct HandleUnion2
{
  [FieldOffset(0)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public RawPointer Handle;
  [FieldOffset(4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MemoryRef Pointer;
  [FieldOffset(4)]
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ObjectRef2 Reference;
}

/// <summary>
/// The int fields sit between nested types, so their offsets depend on the sizes of BitmapInfo and
/// NativeBool plus any padding that sequential layout inserts.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct PairRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BitmapInfo Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Offset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Target;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Length;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SubresourceInfo
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BitmapInfo Origin;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorProfile Region;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MatrixTransform Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Layer;
}

/// <summary>
/// Uses the same trailing field types as ProgramStateDescriptor, but has three leading ints and no
/// IntPair. Its offsets from Descriptor onward therefore differ, and the two structs cannot be
/// reinterpreted as each other.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct PipelineStateRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Width;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Height;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Depth;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferUsage Layout;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferAccess Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferMode Sampler;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferLock Tag;
}

/// <summary>
/// Bounds and Owner are IntPtr, which takes 4 bytes in a 32-bit process and 8 in a 64-bit one. The
/// offsets of Flags, Owner and Count, and the total size, therefore change with process bitness.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ExtentRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public MonitorRef Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Left;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Top;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPtr Bounds;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Flags;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPtr Owner;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Count;
}

/// <summary>
/// The float and NativeBool fields interleave with ints in declaration order, so any change to this
/// list moves every later field, including Slot and Format.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct InputElementRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public SourceInfo Source;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public TargetInfo Target;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Region;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Count;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float Scale;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public float Offset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Origin;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public NativeBool Footer;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Slot;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public FormatTag Format;
}

/// <summary>
/// Every index-taking method leaves the valid index range to the implementing class. The Try
/// methods follow the try pattern: they return a bool and hand the path list back through the out
/// parameter.
/// </summary>
internal interface IMetadataReader
{
  InternedString GetPrimaryBuffer();
  InternedString GetSecondaryBuffer();
  InternedString GetTertiaryBuffer();
  TaggedText GetSettings();
  FormatSpec GetLayout();
  TransformMatrix GetHeader();
  IndexInfo GetIndex();
  RenderSettings GetMetadata();
  double GetFactor(int index);
  double GetScale(int index);
  RotatedRectangle GetEntry(int index);
  GlyphOutline GetSlot(int index);
  GlyphOutline GetChannel(int index);
  bool TryGetPaths(int index, out IReadOnlyList<VectorPath> paths);
  /// <summary>
  /// Each mapping variant also receives a delegate that turns an int into a nullable int; what a
  /// null result means is left to the implementing class.
  /// </summary>
  bool TryGetPathsWithMapping(int index, Func<int, int?> mapIndex, out IReadOnlyList<VectorPath> paths);
  bool TryGetTransformedPaths(int index, out IReadOnlyList<VectorPath> paths);
  bool TryGetTransformedPathsWithMapping(int index, Func<int, int?> mapIndex, out IReadOnlyList<VectorPath> paths);
}

/// <summary>
/// Its field types match ProgramStateDescriptor's in order, with four leading ints, Descriptor, an
/// IntPair and the four buffer types, plus one trailing TagInfo. Despite the different field names,
/// the shared prefix has identical offsets.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct SurfaceStateRecord
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Left;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Top;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Right;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Bottom;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public ColorValue3 Descriptor;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public IntPair Layout;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferUsage Extent;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferAccess Sampler;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferMode Tag;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public BufferLock Format;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public TagInfo Owner;
}
