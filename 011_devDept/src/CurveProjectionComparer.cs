/*
 * Sorts ParamHit values by where each hit's buffered X and Y project onto the stored curve, so a
 * sorted list follows the curve's parameter direction.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class CurveProjectionComparer : IComparer<ParamHit>
{
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private Curve curve;

  public CurveProjectionComparer(Curve curve)
  {
    this.curve = curve;
  }

  public int Compare(ParamHit p1, ParamHit p2)
  {
    // Only X and Y go into the point, so Z is not part of the projection; yVal and yVal2 receive
    // the curve parameters of the two projections.
    curve.Project(new Point3D(p1.Buffer.GetX(), p1.Buffer.GetY()), out double yVal);
    curve.Project(new Point3D(p2.Buffer.GetX(), p2.Buffer.GetY()), out double yVal2);
    // Example: hits projecting to parameters 0.2 and 0.7 give -1, so the first sorts earlier;
    // equal parameters return 0.
    if (yVal < yVal2)
      return -1;
    if (yVal > yVal2)
      return 1;
    return 0;
  }
}
