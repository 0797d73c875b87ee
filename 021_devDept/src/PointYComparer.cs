using System.Collections.Generic;
using devDept.Geometry;

/// <summary> 
/// Compares points by their y coordindate. 
/// </summary> 
internal sealed class PointYComparer : IComparer<Point3D> {
 public PointYComparer() {}

 /// <summary>
 /// Compares by Y only, with no tolerance, so points differing only in X or Z compare as equal.
 /// </summary>
 public int Compare(Point3D a, Point3D b) {
  return Utility.CompareWithoutTolerance(a.Y, b.Y);
 }
}
