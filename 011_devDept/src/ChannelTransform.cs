#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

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
