#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// The key is reached only through GetKey and SetKey, so it can be read and set through
/// ICurveKeyAccessor.
/// </summary>
internal sealed class LayoutBlock : ICurveKeyAccessor
{
  private ChannelData key;
  public Vector33 Anchor;
  public char Symbol;
  public Vector33 Extent;
  public double Scale;
  public Vector33 Offset;
  public char Marker;
  public uint Flags;
  public Frame2 Left;
  public Frame2 Right;
  public Frame2 Top;
  public Frame2[] Children;
  public Frame2 Bottom;
  public ChannelData GetKey() => key;
  public void SetKey(
    ChannelData a)
  {
    this.key = a;
  }
}

internal sealed class BufferRecord2
{
  public short Tag;
  public int Length;
  public uint Checksum;
  public BufferRecord2.BufferPair Buffers;

  public struct BufferPair
  {
    /// <summary>
    /// Hidden from the debugger display along with SecondaryChars.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char[] PrimaryChars;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char[] SecondaryChars;
  }
}

/// <summary>
/// This is a struct, so SetHandle changes only the copy it is called on. A copy taken from a
/// collection or a return value keeps its old handle.
/// </summary>
internal struct Sample2 : ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Palette Tint;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Weight;

  /// <summary>
  /// Marked readonly so the handle can be read from a readonly instance or an in parameter without
  /// a defensive copy.
  /// </summary>
  public readonly ChunkData GetHandle()
  {
    return this.handle;
  }

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}

/// <summary>
/// This is a value type, so SetHandle has the same copy-only effect as in Sample2.
/// </summary>
internal struct ValueSample : ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public Palette Tint;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Count;

  public readonly ChunkData GetHandle()
  {
    return this.handle;
  }

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}

internal sealed class ChannelTransform
{
  private ChannelData parent;
  public char Code;
  public Vector33 Pivot;
  public double Rotation;
  public double Skew;
  public uint Layer;
  public double Width;
  public double Height;

  public ChannelData ReadParent()
  {
    return this.parent;
  }

  public void WriteParent(ChannelData a)
  {
    this.parent = a;
  }
}

/// <summary>
/// This is a struct that holds references, so a copy shares the Samples array and Matrix instance
/// with the original. Only the handle and the scalar fields are copied separately.
/// </summary>
internal struct SampleHeader2 : ISurfaceKeyAccessor
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Magic;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Version;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Reserved;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Length;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Checksum;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public double[] Samples;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public TextStyle2 Matrix;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char Kind;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Stride;

  public readonly ChunkData GetHandle()
  {
    return this.handle;
  }

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}

internal sealed class Segment3 : ICurveKeyAccessor
{
  private ChannelData key;
  public char Tag;
  public Vector33 Start;
  public Vector33 End;
  public double Length;
  public Vector33 Offset;

  public ChannelData GetKey() => this.key;

  public void SetKey(
    ChannelData a)
  {
    this.key = a;
  }
}


internal sealed class Command2 : ICurveKeyAccessor
{
  private ChannelData key;
  public uint Id;
  public Vector33 Origin;
  public Vector33 Output;
  public Vector33 Target;
  public Point2D3 Glyph;
  public ushort Priority;
  public char Key;
  public char Modifier;
  public char Shift;
  public char Alt;
  public char Ctrl;
  public ushort Mode;
  public uint Hash;
  public Point2D3[] Glyphs;
  public Frame2 Head;
  public Frame2 Tail;

  public ChannelData GetKey() => this.key;

  public void SetKey(ChannelData a)
  {
    this.key = a;
  }
}

internal sealed class ColorMap : IRecord
{
  public ushort Red;
  public ushort Green;
  public ushort Blue;
  public ushort Alpha;
  public ushort Hue;
  public ushort Saturation;
}

internal sealed class Sentinel : RecordBase
{
}

/// <summary>
/// Sequential layout keeps the fields in the declared order for any marshalling of this class.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class Archive
{
  public uint Version;
  public IndexRange[] Ranges;
  public uint SectionCount;
  public Fragment[] Fragments;
  public uint Size;
  public string Title;
}

internal sealed class Wrapper : ISurfaceKeyAccessor
{
  private ChunkData handle;

  public ChunkData GetHandle() => this.handle;

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}

internal sealed class LabelRecord : ISurfaceKeyAccessor
{
  private ChunkData handle;
  public ushort Index;
  public string Text;
  public double OffsetX;
  public double OffsetY;
  public char Prefix;

  public ChunkData GetHandle() => this.handle;

  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}

internal sealed class Checkpoint
{
  public byte Revision;
  public ushort Length;
  /// <summary>
  /// Validate accepts only format 2, so a new record starts out valid on this check.
  /// </summary>
  public byte Format = 2;

  /// <summary>
  /// Throws unless Format is 2, Length + 1 is at least the marshalled size of this class and a
  /// multiple of 4, and, when a is non-zero, Length + 1 is at most a. Every failure throws a bare
  /// Exception.
  /// </summary>
  public void Validate(uint a)
  {
    if ((int) this.Format != 2)
      throw new Exception();
    // The stored Length is one less than the total size, so Length = 63 gives 64. Length is a
    // ushort, so the sum stays within int and the largest total is 65536.
    int num = (int) this.Length + 1;
    // The total can never be smaller than the fixed fields as Marshal lays them out. Reordering or
    // adding fields changes this minimum.
    if (num < Marshal.SizeOf<Checkpoint>(this))
      throw new Exception();
    // The total must be a multiple of 4: Length = 63 gives 64 and passes, while Length = 64 gives
    // 65 and fails.
    if (num % 4 != 0)
      throw new Exception();
    // A zero bound turns this check off. Both sides are widened to long before the compare, so a
    // limit above int.MaxValue still compares correctly.
    if (a > 0U && (long) num > (long) a)
      throw new Exception();
  }
}

internal sealed class StyleRecord : ISurfaceKeyAccessor
{
  private ChunkData handle;
  public ushort Left;
  public ushort Top;
  public ushort Right;
  public ushort Bottom;
  public uint Flags;
  public double Radius;
  public double Spacing;
  public ushort Level;
  public Frame2 Head;
  public int Count;
  public char Prefix;
  public char Suffix;
  public double Ratio;
  public double Opacity;
  public string Name;
  public Frame2 Tail;
  public double Angle;
  public string Caption;
  public Frame2 Anchor;
  public ushort Columns;
  public ushort Rows;
  public ushort Padding;
  public ushort Margin;
  public double Threshold;
  public char Alignment;
  public char Style;
  public char Kind;
  public double Scale;
  public Frame2 Frame;
  public Vector33 Position;
  public char Symbol;
  public double Density;
  public char Separator;
  public ushort Shade;
  public double Extent;
  public char Initial;
  public char Terminator;
  public double Tolerance;
  public ushort Steps;
  public ushort Repeat;
  public ushort Phase;
  public char Tag;
  /// <summary>
  /// Each style starts out as its own new instance, so no two records share one.
  /// </summary>
  public TextStyle2 Primary = new TextStyle2();
  public TextStyle2 Secondary = new TextStyle2();
  public TextStyle2 Tertiary = new TextStyle2();

  public ChunkData GetHandle() => this.handle;

  public void SetHandle(ChunkData a)
  {
    this.handle = a;
  }
}

internal sealed class Curve2 : ICurveKeyAccessor
{
  private ChannelData key;
  public ushort Degree;
  public double Tension;
  public double Bias;
  public double Length;
  public Vector33 Offset;
  public uint Count;
  public Point2D3[] Glyphs;
  public uint Resolution;
  public double[] Knots;
  public uint Order;
  public uint[] Indices;
  public uint Total;
  public Interval2[] Stops;

  public ChannelData GetKey() => this.key;

  public void SetKey(
    ChannelData a)
  {
    this.key = a;
  }
}

internal sealed class EndMarker : RecordBase
{
}
