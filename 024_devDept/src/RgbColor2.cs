/*
 * Immutable RGB color made of three double components. It always reports the DeviceRGB color space
 * and compares by exact component values. Equals, == and GetHashCode all use the same three
 * values, so equal colors hash alike.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class RgbColor2 : IPointSource, IEquatable<RgbColor2>
{
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly double red;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly double green;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly double blue;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private readonly ColorSpaceKind colorSpace = ColorSpaceKind.DeviceRGB;

  /// <summary>
  /// Components are stored as given, with no range check. The presets use 0 and 1, but other values
  /// are kept too.
  /// </summary>
  public RgbColor2(double red, double green, double blue)
  {
    this.red = red;
    this.green = green;
    this.blue = blue;
  }

  [SpecialName]
  public ColorSpaceKind GetColorSpace() => this.colorSpace;

  public double GetRed() => this.red;

  public double GetGreen() => this.green;

  public double GetBlue() => this.blue;

  public (double, double, double) GetCoordinates()
  {
    return (this.GetRed(), this.GetGreen(), this.GetBlue());
  }

  /// <summary>
  /// Because == compares by value, new RgbColor2(0, 0, 0) == Black is true.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public static RgbColor2 Black = new RgbColor2(0.0, 0.0, 0.0);
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  public static RgbColor2 White = new RgbColor2(1.0, 1.0, 1.0);

  public override bool Equals(object obj)
  {
    RgbColor2 colorOrNull = obj as RgbColor2;
    return (object) colorOrNull != null && this.Equals(colorOrNull);
  }

  /// <summary>
  /// Comparison uses exact double equality. For example, 0.1 + 0.2 and 0.3 give unequal colors, and
  /// a NaN component makes a color unequal to itself.
  /// </summary>
  public bool Equals(RgbColor2 other)
  {
    return other != (RgbColor2) null && this.GetRed() == other.GetRed() && this.GetGreen() == other.GetGreen() && this.GetBlue() == other.GetBlue();
  }

  public override int GetHashCode() => (this.GetRed(), this.GetGreen(), this.GetBlue()).GetHashCode();

  /// <summary>
  /// The default comparer returns true when both sides are null and false when only one is, before
  /// calling Equals. That is why the null test inside Equals(RgbColor2) ends without recursing.
  /// </summary>
  public static bool operator ==(RgbColor2 left, RgbColor2 right) => EqualityComparer<RgbColor2>.Default.Equals(left, right);

  public static bool operator !=(RgbColor2 left, RgbColor2 right) => !(left == right);

  public override string ToString()
  {
    return string.Format(StringTable.Get(873887009), (object) this.GetRed(), (object) this.GetGreen(), (object) this.GetBlue());
  }
}
