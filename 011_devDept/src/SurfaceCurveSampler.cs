/*
 * Turns curves in a surface's parameter space into polylines on the surface. SampleCurveAdaptive
 * walks a 2D curve span by span, and TrySplit halves each span until a cubic through four samples
 * stays within the chord tolerance. Every sample is clamped into the surface's U and V domains
 * before it is evaluated. RegenIsocurveU and RegenIsocurveV rebuild constant-parameter curves,
 * clipping them against the trim region through ClipIsocurve when the surface is trimmed. Each
 * resulting piece's vertices are appended to surface.contour3D.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;

internal sealed class SurfaceCurveSampler
{
    public static void SampleCurveAdaptive(Curve curve, Surface surface, double chordTol, bool closedLoop, out Point2D[] _2Dpoints, out Point3D[] renderedVertices)
    {
        // Convert curve 2D to points.
        List<Point2D> _2Dpointlist = new List<Point2D>();
        List<Point3D> _3Dpointlist = new List<Point3D>();
        Interval curveDomain = curve.Domain;
        double t1 = curveDomain.Low;
        double t2 = curveDomain.High;
        double tt = t1;
        double nt;
        Point2D p, pt2d;

        // The start point is clamped into the surface domain, and each later span starts from the
        // last accepted parameter.
        _3Dpointlist.Add(TrySplitUtility(t1, curve, surface, out pt2d));
        _2Dpointlist.Add(pt2d);

        do
        {               
            Point3D pt3d;
            nt = TrySplit(tt, t2, curve, surface, chordTol, _2Dpointlist[_2Dpointlist.Count - 1], out pt2d, out pt3d);
            // An accepted end short of t2 adds a point. When a span reaches t2, its end point is
            // added only for a closed loop, and the loop exits because nt equals t2.
            if (nt < t2)
            {
                _2Dpointlist.Add(pt2d);
                _3Dpointlist.Add(pt3d);
            }
            else
            {
                if (closedLoop)
                {
                    p = curve.Evaluate(t2);
                    _2Dpointlist.Add(p);
                    _3Dpointlist.Add(surface.PointAt(p.X, p.Y));
                }
            }
            tt = nt;                
        } while (t2 != nt);

        // A closed curve that produced three or fewer points is resampled at quarter parameters:
        // for domain [0,1] that is 0, 0.25, 0.5 and 0.75, plus 1 for a closed loop.
        if (curve.IsClosed && _2Dpointlist.Count <= 3)
        {
            if (closedLoop)
            {
                _2Dpoints = new Point2D[5];
                renderedVertices = new Point3D[5];
            }
            else
            {
                _2Dpoints = new Point2D[4];
                renderedVertices = new Point3D[4];
            }
            _2Dpoints[0] = curve.Evaluate(curveDomain.Low);
            _2Dpoints[1] = curve.Evaluate(curveDomain.Low + (1 * (curveDomain.High - curveDomain.Low)) / 4);
            _2Dpoints[2] = curve.Evaluate(curveDomain.Low + (2 * (curveDomain.High - curveDomain.Low)) / 4);
            _2Dpoints[3] = curve.Evaluate(curveDomain.Low + (3 * (curveDomain.High - curveDomain.Low)) / 4);
            renderedVertices[0] = surface.PointAt(_2Dpoints[0].X, _2Dpoints[0].Y);
            renderedVertices[1] = surface.PointAt(_2Dpoints[1].X, _2Dpoints[1].Y);
            renderedVertices[2] = surface.PointAt(_2Dpoints[2].X, _2Dpoints[2].Y);
            renderedVertices[3] = surface.PointAt(_2Dpoints[3].X, _2Dpoints[3].Y);
            if (closedLoop)
            {
                _2Dpoints[4] = curve.Evaluate(curveDomain.High);
                renderedVertices[4] = surface.PointAt(_2Dpoints[4].X, _2Dpoints[4].Y);
            }
        }
        else if (_2Dpointlist.Count < 3 && (surface.DegreeU > 1 || surface.DegreeV > 1))
        {
            // Ensure no triangles with zero area.
            if (closedLoop)
            {
                _2Dpoints = new Point2D[3];
                renderedVertices = new Point3D[3];
            }
            else
            {
                _2Dpoints = new Point2D[2];
                renderedVertices = new Point3D[2];
            }
            // Samples the start and the middle of the domain, plus the end for a closed loop, so
            // there are never fewer than two points.
            _2Dpoints[0] = curve.Evaluate(curveDomain.Low);
            _2Dpoints[1] = curve.Evaluate(curveDomain.Low + (1 * (curveDomain.High - curveDomain.Low)) / 2);
            renderedVertices[0] = surface.PointAt(_2Dpoints[0].X, _2Dpoints[0].Y);
            renderedVertices[1] = surface.PointAt(_2Dpoints[1].X, _2Dpoints[1].Y);
            if (closedLoop)
            {
                _2Dpoints[2] = curve.Evaluate(curveDomain.High);
                renderedVertices[2] = surface.PointAt(_2Dpoints[2].X, _2Dpoints[2].Y);
            }
        }
        else
        {
            // Otherwise the adaptive samples are used as they are, with the 2D and 3D lists kept
            // in step.
            _2Dpoints = _2Dpointlist.ToArray();
            renderedVertices = _3Dpointlist.ToArray();
        }            
    }

    /// <summary>
    /// Raises max to the distance between p3d and its projection on iCurve; if the projection
    /// fails, max is left as it was.
    /// </summary>
    private static void TrySplitHelper(Point3D p3d, ref double max, ICurve iCurve)
    {
        double _t;
        if (iCurve.Project(p3d, out _t))
        {
            Point3D _p = iCurve.PointAt(_t);
            double _maxtemp = Point3D.Distance(p3d, _p);
            if (_maxtemp > max)
                max = _maxtemp;
        }
    }

    public static void RegenIsocurveU(double u, Surface surface, double chordTolerance, PolyRegion2D trimRegion)
    {
        // The 2D trace spans the whole U domain at second coordinate u, so clipping orders the
        // crossings by X; IsocurveU is then called with that same u.
        Segment2D iso_curve_v = new Segment2D(surface.DomainU.Low, u, surface.DomainU.High, u);

        if (surface.IsTrimmed && trimRegion != null)
        {
            ICurve iso_curve_vICurve = surface.IsocurveU(iso_curve_v.P0.Y) as ICurve;

            List<ICurve> iCurveList = ClipIsocurve(trimRegion, iso_curve_v, iso_curve_vICurve, surface, (p1, p2) => { return p1.X.CompareTo(p2.X); });
            foreach (var iCurve in iCurveList)
            {
                ((Entity)iCurve).Regen(chordTolerance);
                surface.contour3D.Add(((Entity)iCurve)._vertices);
            }
        }
        else
        {
            ICurve curve = surface.IsocurveU(u);
            ((Entity)curve).Regen(chordTolerance);
            surface.contour3D.Add(((Entity)curve)._vertices);
        }
    }

    public static void RegenIsocurveV(double v, Surface surface, double chordTolerance, PolyRegion2D trimRegion)
    {
        // Same as the U case with the roles swapped: the trace is vertical at X = v and the
        // crossings are ordered by Y.
        Segment2D iso_curve_v = new Segment2D(v, surface.DomainV.Low, v, surface.DomainV.High);

        if (surface.IsTrimmed && trimRegion != null)
        {
            ICurve iso_curve_vICurve = surface.IsocurveV(iso_curve_v.P0.X) as ICurve;

            List<ICurve> iCurveList = ClipIsocurve(trimRegion, iso_curve_v, iso_curve_vICurve, surface, (p1, p2) => { return p1.Y.CompareTo(p2.Y); });
            foreach (var iCurve in iCurveList)
            {
                ((Entity)iCurve).Regen(chordTolerance);
                surface.contour3D.Add(((Entity)iCurve)._vertices);
            }
        }
        else
        {
            ICurve curve = surface.IsocurveV(v);
            ((Entity)curve).Regen(chordTolerance);
            surface.contour3D.Add(((Entity)curve)._vertices);
        }
    }

    /// <summary>
    /// Finds the end parameter of a span, starting at t1, whose chord deviation on the surface is within tolerance.
    /// </summary>
    /// <param name="t1">Parameter one.</param>
    /// <param name="t2">Parameter two.</param>
    /// <param name="curve">The curve being evaluated.</param>
    /// <param name="surface">The surface on which the curve lies</param>
    /// <param name="chordTolerance">The chord tolerance</param>
    /// <param name="lastPoint">The last point.</param>
    /// <param name="newPoint">The new point.</param>
    /// <param name="newPoint3D">The new 3D point.</param>
    /// <returns>The end parameter of the accepted span.</returns>
    private static double TrySplit(double t1, double t2, Curve curve, Surface surface, double chordTolerance, Point2D lastPoint, out Point2D newPoint, out Point3D newPoint3D)
    {
        // Samples the span at t1, at the two third-points and at t2; t1 = 0 and t2 = 1 give 0,
        // 1/3, 2/3 and 1.
        Point3D[] renderedVertices = new Point3D[4];
        renderedVertices[0] = TrySplitUtility(t1, curve, surface, out newPoint);

        renderedVertices[1] = TrySplitUtility((2 * t1 + t2) / 3, curve, surface, out newPoint);

        // If the first two samples give the same 3D point, the whole span is accepted at once, and
        // the outputs are then the point at t1 rather than at t2.
        if (renderedVertices[0] == renderedVertices[1])
        {
            newPoint3D = TrySplitUtility(t1, curve, surface, out newPoint);
            return t2;
        }

        renderedVertices[2] = TrySplitUtility((t1 + 2 * t2) / 3, curve, surface, out newPoint);
        renderedVertices[3] = TrySplitUtility(t2, curve, surface, out newPoint);
        newPoint3D = renderedVertices[3];

        // Interpolates a cubic through the four samples. Walking back from the last control point,
        // the first one at least Utility.also away from the first control point sets the chord
        // direction v, which is then normalized.
        Curve curve3D = Curve.GlobalInterpolation(renderedVertices, 3);
        Vector3D v;
        int i;
        int n = curve3D.ControlPointCount() - 1;
        Point3D p0 = curve3D.ControlPoints[0].Euclid;
        double l = 0;
        v = new Vector3D();
        for (i = n; i > 0 && l < Utility.also; i--)
        {
            v = Vector3D.Subtract(curve3D.ControlPoints[i].Euclid, p0);
            l = v.Length;
        }
        v.Normalize();
        double maxdistv = double.MinValue;

        // Because v has unit length, each cross product's length is an interior control point's
        // distance from the chord line, and the largest is kept. If no control point was far
        // enough from the first, maxdistv stays at double.MinValue and the span is accepted.
        if (l > Utility.also)
        {
            for (i = 1; i < n; i++)
            {
                Vector3D cr = Vector3D.Cross(Vector3D.Subtract(curve3D.ControlPoints[i].Euclid, p0), v);
                if (cr.Length > maxdistv)
                    maxdistv = cr.Length;
            }
        }

        // If the deviation is too large, the span is retried from t1 to its midpoint, so the
        // returned end can only shrink: for a span starting at 0 it goes 1, then 0.5, then 0.25.
        if (maxdistv > chordTolerance)
            return TrySplit(t1, t1 + (t2 - t1) / 2, curve, surface, chordTolerance, lastPoint, out newPoint, out newPoint3D);
        else
            return t2;
    }

    private static Point3D TrySplitUtility(double t, Curve curve, Surface surface, out Point2D newPoint)
    {
        // Clamps the curve value into DomainU and DomainV before evaluating, so a sample just past
        // an edge, such as u = 1.0000001 on [0,1], is taken at 1.
        newPoint = curve.Evaluate(t);
        if (newPoint.X < surface.DomainU.Low)
            newPoint.X = surface.DomainU.Low;
        if (newPoint.X > surface.DomainU.High)
            newPoint.X = surface.DomainU.High;

        if (newPoint.Y < surface.DomainV.Low)
            newPoint.Y = surface.DomainV.Low;
        if (newPoint.Y > surface.DomainV.High)
            newPoint.Y = surface.DomainV.High;

        return surface.PointAt(newPoint.X, newPoint.Y);
    }

    public static List<ICurve> ClipIsocurve(PolyRegion2D trimRegion, Segment2D curve2D, ICurve iCurve, Surface surface, Comparison<Point2D> sweepLineComparison)
    {
        List<ICurve> iCurveList = new List<ICurve>();

        // Splits the 2D trace where it crosses the trim region. Only pieces whose flag is true
        // become 3D subcurves, running between the surface points at the piece's ends, and a null
        // subcurve is skipped.
        var segStatus = SegmentSplitter.SplitAtIntersections(curve2D, trimRegion, sweepLineComparison);

        foreach (var seg in segStatus)
        {
            if (seg.Item2)
            {
                ICurve curveSubCurve;
                iCurve.SubCurve(surface.PointAt(seg.Item1.P0.X, seg.Item1.P0.Y), surface.PointAt(seg.Item1.P1.X, seg.Item1.P1.Y), out curveSubCurve);
                if (curveSubCurve != null)
                    iCurveList.Add(curveSubCurve);
            }
        }
        return iCurveList;
    }
}
