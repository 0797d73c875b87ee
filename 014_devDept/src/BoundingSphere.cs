/*
 * Builds a sphere enclosing a set of 3D points in one of two ways, neither guaranteed to be the
 * minimal sphere. FromPointsIterative copies the input and passes it to ApproximateSphere, which
 * repeatedly moves a center toward the current farthest point in shrinking steps. FromPointsRitter
 * makes two passes over the points: the first seeds a sphere from the widest pair of axis
 * extremes, and the second enlarges it for each point still outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DW = devDept;

internal struct BoundingSphere
{
  public DW.Geometry.Point3D Center;

  public System.Double Radius;

  public BoundingSphere
  (
    DW.Geometry.Point3D center, 

    System.Double radius
  )
  {
    this.Center = center;
    this.Radius = radius;
  }

  /// <summary>
  /// Approximates the bounding sphere by moving the center towards the farthest point.
  /// </summary>
  public static BoundingSphere FromPointsIterative(IEnumerable<DW.Geometry.Point3D> points)
  {
    Double margin = 0d;
    List<DW.Geometry.Point3D> list = points.ToList();
    List<DW.Geometry.Point3D> copy = new List<DW.Geometry.Point3D>(list.Count);
    for (int i = 0; i < list.Count; i++)
    {
      copy.Add(list[i]);
    }

    // An empty input returns default, with zero radius, because ApproximateSphere reads points[0].
    if (list.Count > 0)
    {
      Double radius = 0d;
      DW.Geometry.Point3D center;
      ApproximateSphere(copy, 10000, out center, out radius);
      // margin is zero, so the radius comes back unchanged; a margin of 0.05 would make it 5%
      // larger.
      return (new BoundingSphere(center, radius * (1d + margin)));
    }
    return default(BoundingSphere);
  }

  /// <summary>
  /// Ritter's bounding sphere algorithm
  /// </summary>
  public static BoundingSphere FromPointsRitter(IEnumerable<DW.Geometry.Point3D> list)
  {
    DW.Geometry.Point3D center; Double radius;
    // The extremes start at MaxValue and MinValue so the first point replaces all six; strict
    // comparisons keep the earliest point on ties.
    DW.Geometry.Point3D xmin = DW.Geometry.Point3D.MaxValue, ymin = DW.Geometry.Point3D.MaxValue, zmin = DW.Geometry.Point3D.MaxValue;
    DW.Geometry.Point3D xmax = DW.Geometry.Point3D.MinValue, ymax = DW.Geometry.Point3D.MinValue, zmax = DW.Geometry.Point3D.MinValue;

    foreach (DW.Geometry.Point3D point in list)
    {
      if (point.X < xmin.X)
        xmin = point;
      if (point.X > xmax.X)
        xmax = point;
      if (point.Y < ymin.Y)
        ymin = point;
      if (point.Y > ymax.Y)
        ymax = point;
      if (point.Z < zmin.Z)
        zmin = point;
      if (point.Z > zmax.Z)
        zmax = point;
    }

    // do the initial squared-simplex (tetrahedron) from the min and max representing opposite sides.

    Double diagonal2;
    Double xdiagonal2, ydiagonal2, zdiagonal2;
    DW.Geometry.Point3D tmin, tmax;
    xdiagonal2 = DW.Geometry.Point3D.DistanceSquared(xmax, xmin);
    ydiagonal2 = DW.Geometry.Point3D.DistanceSquared(ymax, ymin);
    zdiagonal2 = DW.Geometry.Point3D.DistanceSquared(zmax, zmin);
    tmin = xmin;
    tmax = xmax;
    diagonal2 = xdiagonal2;

    if (ydiagonal2 > diagonal2)
    {
      diagonal2 = ydiagonal2;
      tmin = ymin;
      tmax = ymax;
    }

    if (zdiagonal2 > diagonal2)
    {
      tmin = zmin;
      tmax = zmax;
    }

    center = (tmin + tmax) * 0.5;

    // distance holds the squared radius, so the growth pass compares squared distances and takes a
    // root only for points outside the sphere.
    Double distance = DW.Geometry.Point3D.DistanceSquared(tmax, center);
    radius = Math.Sqrt(distance);

    // grow the squared-simplex
    Double d2, d;
    foreach (DW.Geometry.Point3D point in list)
    {
      d2 = DW.Geometry.Point3D.DistanceSquared(point, center);
      if (d2 > distance)
      {
        d = Math.Sqrt(d2);
        radius = (radius + d) * 0.5;
        distance = radius * radius;
        // update sphere
        Double x = d - radius;
        // The new center lies on the line from the old center to the point, one radius back from
        // the point, so the grown sphere touches it and still contains the old sphere: center 0,
        // radius 1 and a point at 3 give d 3, radius 2, x 1, center 1.
        center = (radius * center + x * point) / d;
      }
    }
    return (new BoundingSphere(center, radius));
  }

  public static void ApproximateSphere(List<DW.Geometry.Point3D> points, int iterations, out DW.Geometry.Point3D x, out double radius)
  {
    // Requires a non-empty list. Step i moves the center 1/(i+1) of the way toward the farthest
    // point, so the first step lands on a point and later steps get shorter; radius is the
    // farthest distance measured before the last move. With points 0 and 4 on a line, x goes to 4,
    // then to 2.
    x = points[0];
    radius = 0d;
    int max;
    double distance, dist;

    for (int i = 0; i < iterations; i++)
    {
      max = 0;
      distance = DW.Geometry.Point3D.Distance(x, points[0]);
      for (int p = 1; p < points.Count; p++)
      {
        dist = DW.Geometry.Point3D.Distance(x, points[p]);
        if (dist > distance)
        {
          max = p;
          distance = dist;
        }
      }
      radius = distance;
      x = new DW.Geometry.Point3D(x.X + (1d / (i + 1d)) * (points[max].X - x.X), x.Y + (1d / (i + 1d)) * (points[max].Y - x.Y), x.Z + (1d / (i + 1d)) * (points[max].Z - x.Z));
    }
  }
}
