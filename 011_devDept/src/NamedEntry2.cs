/*
 * Stores an entry's type, flags, id, name, visibility character, a character buffer, and Min and
 * Max vectors. A private ChannelData key is exposed through ICurveKeyAccessor.
 */
using System;

using System.Runtime.CompilerServices;

#nullable disable
internal sealed class NamedEntry2 : ICurveKeyAccessor
{
  private ChannelData key;
  public ushort Type;
  public ushort Flags;
  public char IsVisible;
  public uint Id;
  public string Name;
  /// <summary>
  /// CharCount is not derived from Chars.Length, and nothing here keeps the two consistent.
  /// </summary>
  public ushort CharCount;
  public char[] Chars;
  public Vector33 Min;
  public Vector33 Max;

  [SpecialName]
  public ChannelData GetKey()
  {
    return this.key;
  }

  [SpecialName]
  public void SetKey(
    ChannelData a)
  {
    this.key = a;
  }
}
