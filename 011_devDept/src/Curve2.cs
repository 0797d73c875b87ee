#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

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
