/*
 * Header record made of an int identifier, five 16-bit codes, an int size and four 64-bit offsets,
 * all kept as public fields.
 */
using System.Diagnostics;

internal struct LayoutHeader
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Identifier;
  /// <summary>
  /// Each code is a short, so it ranges from -32768 to 32767.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public short FirstCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public short SecondCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public short ThirdCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public short FourthCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public short FifthCode;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public int Size;
  /// <summary>
  /// The offsets are long, so they can exceed int.MaxValue (2,147,483,647), which Size cannot, and
  /// a default instance leaves every offset at zero.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long FirstOffset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long SecondOffset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long ThirdOffset;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public long FourthOffset;
}
