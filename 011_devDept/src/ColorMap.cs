#nullable disable
#nullable disable
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class ColorMap : IRecord
{
  public ushort Red;
  public ushort Green;
  public ushort Blue;
  public ushort Alpha;
  public ushort Hue;
  public ushort Saturation;
}
