#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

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
