/*
 * Turns a curve into a list of points with tangents by halving it again and again. Flatten breaks
 * a clone of any curve above degree 1 into pieces through afzb. Subdivide halves each piece
 * through SplitAt until kse accepts its control points. Each accepted piece adds only its starting
 * point, so Flatten appends the curve's end point last. ToPointTangent builds each point from one
 * control point plus a tangent filled by ksh or ksi.
 */
using System;

using System.Collections.Generic;


using devDept.Eyeshot;

using devDept;

using devDept.Eyeshot.Entities;




using System.Drawing.Design;

using devDept.Geometry;

using System.Linq;


sealed class CurveSplitter : PointGridHelper
{
  public CurveSplitter()
  {

  }
  public static void SplitAt(Curve curve,out Curve left,out Curve right)
  {

     double t;

     int insertCount;

     // Tolerance passed to FindSpanMult, which may change t through its ref parameter before the
     // split is computed.
     double tolerance = devDept.Eyeshot.Entities.KnotVectorExtender.MinAcceptableKnotDistance(curve.agva, curve.aguz);

     var domain = curve.Domain;
     t = domain.Mid;

     int span;
     int splitIndex;
     int multiplicity;
     devDept.Eyeshot.Entities.KnotVectorExtender.FindSpanMult(curve.agva,ref t,curve.aguz,tolerance,out span,out multiplicity);

     // Split returns how many knots to insert at t before the cut; afzf then receives splitIndex
     // shifted by the degree.
     insertCount = devDept.Eyeshot.Entities.KnotVectorExtender.Split(curve.agva,t,span,curve.agda(),curve.Degree,out splitIndex);
     if (insertCount > 0)
     {
        curve.InsertKnot(t,insertCount);
     }

     curve.afzf(splitIndex + curve.Degree,out left,out right);
  }

  public static devDept.Geometry.Point3D[] Flatten(Curve curve,double tolerance,double angularTolerance)
  {
     var points = new List<PointTangentU>();
     var pieces = new List<Curve>(1);
     // Works on a clone so that afzb does not change the caller's curve; the final end point is
     // still read from the original.
     var copy = (Curve)curve.Clone();
     if (curve.Degree > 1)
     {
        copy.afzb(pieces, 1, 0.001);
     }
    else
    {
       pieces.Add(copy);

    }

    foreach (Curve piece in pieces)
     {
        Subdivide(points,piece,tolerance,angularTolerance,0);
     }

     points.Add(ToPointTangent(curve, curve.agda(), curve.Domain.High));

     // LINQ Cast needs each PointTangentU to be a Point3D by reference, or enumeration throws
     // InvalidCastException.
     return points.Cast<Point3D>().ToArray();
  }

  private static void Subdivide(List<PointTangentU> points,Curve curve,double tolerance,double angularTolerance,int depth)
  {
     // The depth > 0 test forces at least one split of every piece, even one that kse already
     // accepts. Left is handled before right, so the left half's points come first in the list.
     if (kse(curve.WeightedControlPoints,tolerance,angularTolerance) && depth > 0)
     {
        points.Add(ToPointTangent(curve, 0, curve.Domain.Low));
     }
     else
     {
        SplitAt(curve,out var left,out var right);
        Subdivide(points,left,tolerance,angularTolerance,depth + 1);
        Subdivide(points,right,tolerance,angularTolerance,depth + 1);
     }
  }

  private static PointTangentU ToPointTangent(Curve curve,int index,double parameter)
  {
     var point = PointFactory.adjv(curve.WeightedControlPoints[index]);
     var tangent = default(Offset3D);
     var extra = default(Offset3D);

     if (index < curve.WeightedControlPoints.Length - 1)
     {
        ksh(curve.WeightedControlPoints,ref index,in point,ref tangent,ref extra);
     }
     else
     {
        ksi(curve.WeightedControlPoints,ref index,in point,ref tangent,ref extra);
     }

     return new PointTangentU(point.ovr,point.ovs,point.ovt,tangent.ovr,tangent.ovs,tangent.ovt,parameter);
  }
}
