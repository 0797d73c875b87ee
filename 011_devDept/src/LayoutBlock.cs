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
