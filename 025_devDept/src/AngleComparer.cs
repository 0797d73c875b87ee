/*
 * Treats two points on a circle as equal when their angles differ by less than a library tolerance
 * divided by scale, or by one full turn, so an angle of 0 matches one of 2π.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;

internal sealed class AngleComparer : IEqualityComparer<PointOnCircle>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double scale;

  /// <summary>
  /// A larger scale narrows the tolerance: scale 10 accepts only differences under a tenth of the
  /// base tolerance.
  /// </summary>
  public AngleComparer(double scale) => this.scale = scale;

  public bool Equals(PointOnCircle X, PointOnCircle Y)
  {
    double num = Math.Abs(X.Angle - Y.Angle);
    return num < devDept.Geometry.Utility.aoad / this.scale || Math.Abs(num - 2.0 * Math.PI) < 1E-12;
  }

  /// <summary>
  /// Every point hashes to zero, so hashed collections put all points in one bucket and decide by
  /// Equals alone; the tolerance makes equality non-transitive, which rules out any finer hash.
  /// </summary>
  public int GetHashCode(PointOnCircle obj) => 0;
}
