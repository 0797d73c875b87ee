/*
 * Holds thirty-nine unsigned 32-bit words, Word00 through Word38, and one character flag,
 * alongside a ChunkData handle that callers reach only through the ISurfaceKeyAccessor get and set
 * methods. Because it is a struct, each assignment or pass by value copies every word and the
 * handle. A SetHandle call on such a copy leaves the original unchanged.
 */
using System.Diagnostics;

using System.Runtime.CompilerServices;

#nullable disable
internal struct DataBlock : ISurfaceKeyAccessor
{
  /// <summary>
  /// The handle is private, so it is reached only through GetHandle and SetHandle. Every field here
  /// carries DebuggerBrowsable Never, which hides it from debugger variable windows.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ChunkData handle;
  /// <summary>
  /// The words are plain public fields with no accessors, so any caller can read or overwrite them
  /// directly, and nothing here checks their values.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word00;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word01;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word02;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word03;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word04;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word05;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word06;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word07;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word08;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word09;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word10;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word11;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word12;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word13;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word14;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word15;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word16;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word17;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word18;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word19;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word20;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word21;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word22;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word23;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word24;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word25;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word26;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word27;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word28;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word29;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word30;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word31;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word32;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word33;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word34;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word35;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word36;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word37;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public uint Word38;
  /// <summary>
  /// A C# char is a 16-bit UTF-16 unit, so this flag takes two bytes of the struct, not one.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public char Flag;

  /// <summary>
  /// Marked readonly so it can be called on a readonly field or an in parameter without the
  /// compiler first making a defensive copy.
  /// </summary>
  [SpecialName]
  public readonly ChunkData GetHandle() => this.handle;

  /// <summary>
  /// This mutates the instance in place. Called through a boxed interface reference, it changes the
  /// boxed copy, not the variable the box was made from.
  /// </summary>
  [SpecialName]
  public void SetHandle(
    ChunkData a)
  {
    this.handle = a;
  }
}
