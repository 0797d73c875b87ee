#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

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
