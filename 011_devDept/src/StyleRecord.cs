/*
 * Declares plain data records. SampleHeader2 and StyleRecord both implement ISurfaceKeyAccessor by
 * storing a ChunkData handle that callers read and replace through GetHandle and SetHandle.
 * Checkpoint is the only type that checks its own fields, in Validate. EndMarker adds nothing to
 * RecordBase.
 */
#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class BufferRecord2
{
  public short Tag;
  public int Length;
  public uint Checksum;
  public BufferRecord2.BufferPair Buffers;

  public struct BufferPair
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char[] PrimaryChars;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public char[] SecondaryChars;
  }
}

/// <summary>
/// The handle is private and reachable only through the accessor pair. Because GetHandle is
/// readonly, calling it on a readonly copy of this struct does not force a defensive copy.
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

[StructLayout(LayoutKind.Sequential)]
internal sealed class Checkpoint
{
  public byte Revision;
  public ushort Length;
  /// <summary>
  /// The default of 2 is the only value Validate accepts, so a freshly constructed instance passes
  /// the format check.
  /// </summary>
  public byte Format = 2;

  /// <summary>
  /// Throws unless Length + 1 is at least the marshaled size of this class, a multiple of 4, and no
  /// larger than a. For example, Length 7 gives 8, which passes when a is 0 or at least 8, while
  /// Length 9 gives 10 and fails the multiple-of-4 check.
  /// </summary>
  public void Validate(uint a)
  {
    if ((int) this.Format != 2)
      throw new Exception();
    int num = (int) this.Length + 1;
    if (num < Marshal.SizeOf<Checkpoint>(this))
      throw new Exception();
    if (num % 4 != 0)
      throw new Exception();
    // An a of zero disables the upper bound.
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
  /// The three styles are created at construction, so they are non-null on a new instance until
  /// reassigned.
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

/// <summary>
/// Declares no members beyond those inherited from RecordBase.
/// </summary>
internal sealed class EndMarker : RecordBase
{
}
