/*
 * Finds the points where a curve meets a surface. Line curves, planar entities and curves lying in
 * a plane are first tried against planar, tabulated, cylindrical, conical, spherical, toroidal and
 * revolved surfaces by closed-form tests. Each test either settles the answer or returns
 * Undetermined. When the answer is still Undetermined, the curve's NURBS form and the surface's
 * shrunk split form are subdivided together, and only pieces whose control boxes overlap are kept.
 * Each surviving curve and surface piece pair seeds a Newton solve on the whole curve and surface.
 * The resulting hits are filtered to the parameter domains and deduplicated, and near-tangent hits
 * trigger extra solves from the pieces' domain ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Geo = devDept.Geometry;

internal sealed partial class CurveSurfaceIntersector
{
    public CurveSurfaceIntersector() { }

    /// <summary>
    /// Same as IntersectCurveSurfaceOnPlane with a null plane, so the line-versus-plane
    /// orthogonality early-out in ClassifyIntersection is skipped.
    /// </summary>
    public Geo.Point3D[] IntersectCurveSurface(Curve curve, Surface surface, double splitTolerance, double tolerance)
    {
        return IntersectCurveSurfaceOnPlane(curve, surface, null, splitTolerance, tolerance);
    }

    /// <summary>
    /// Collects candidate hits with no trim curve or owner, then keeps only those for which
    /// Surface.ahwr returns true. Each candidate's coordinates and u, v, s, t parameters go to ahwr
    /// as a new InitialPoint, together with the diagonal of surface.aiak(). The result keeps the
    /// candidates' order.
    /// </summary>
    public Geo.Point3D[] IntersectCurveSurfaceOnPlane(Curve curve, Surface surface, Geo.Plane plane, double splitTolerance, double tolerance)
    {
        Point3D[] candidates = IntersectCurveSurfaceTrimmed(curve, surface, plane, tolerance, null, null, splitTolerance);
        List<Point3D> result = new List<Point3D>();
        foreach (Point3D point in candidates)
        {
            // The casts to InterPoint rely on every candidate being an InterPoint. Both the
            // analytic path and the Newton path here produce InitialPoint objects, which other
            // casts in this class also treat as InterPoint.
            if (Surface.ahwr(new Geo.InitialPoint(point.X, point.Y, point.Z, ((InterPoint)point).u, ((InterPoint)point).v, ((InterPoint)point).s, ((InterPoint)point).t), surface, surface.aiak().Diagonal, false)) result.Add(point);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Appends point unless an existing entry matches it both in space and in all three parameters,
    /// and returns whether it was appended. The space test divides distance by tolerance, so with a
    /// zero tolerance the ratio is infinite or NaN and no entry ever matches.
    /// </summary>
    static bool AddIfNotDuplicate(Point3D point, List<Point3D> points, double tolerance, Curve curve, Surface surface)
    {
        // An empty list takes the point without any casting or comparison.
        if (points.Count == 0)
        {
            points.Add(point);
            return true;
        }
        int duplicates = 0;
        // Every stored entry is cast to InterPoint here, so the list must hold only InterPoint
        // instances.
        foreach (InterPoint existing in points)
        {
            // Spatial closeness is the ratio of distance to tolerance compared with Utility.aoac.
            // Only spatially close entries go on to the parameter checks.
            if (Point3D.Distance(existing, point) / tolerance < Utility.aoac)
            {
                InterPoint candidate = (InterPoint)point;
                // u is checked against the curve domain, then s against the surface U domain, then
                // t against V. Each AreEqual call receives the matching domain length times 1000
                // as its third argument.
                if (Utility.AreEqual(existing.u, candidate.u, curve.Domain.Length * 1000))
                {
                    if (Utility.AreEqual(existing.s, candidate.s, surface.DomainU.Length * 1000))
                    {
                        if (Utility.AreEqual(existing.t, candidate.t, surface.DomainV.Length * 1000)) duplicates++;
                    }
                }
            }
        }
        // A single matching entry is enough to reject the point.
        if (duplicates == 0)
        {
            points.Add(point);
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Returns intersection points as InitialPoint objects tagged with trimCurve in anpo. When
    /// owner is given, each point also gets owner.ahqc() as startPointCurveOwner, or owner itself
    /// when that is null. Analytic results from ClassifyIntersection return directly. Otherwise the
    /// candidate piece pairs seed Newton solves, and converged points outside the curve or surface
    /// domains are dropped.
    /// </summary>
    public Point3D[] IntersectCurveSurfaceTrimmed(ICurve curve, Surface surface, Plane plane, double tolerance, TrimCurve trimCurve, Surface owner, double splitTolerance)
    {
        InitialPoint point;
        Curve nurbs;
        List<Point3D> points;
        double cosine;
        Point3D[] special;
        // Any result other than Undetermined is final. Intersected returns the analytic points,
        // and NoIntersection returns the empty array that ClassifyIntersection left in special.
        if (ClassifyIntersection(curve, surface, plane, tolerance, out special) != IntersectionResult.Undetermined)
        {
            foreach (Point3D item in special)
            {
                // The tags are written onto the objects held in special, so the returned array
                // carries them.
                InitialPoint initial = (InitialPoint)item;
                initial.anpo = trimCurve;
                if (owner != null && owner.ahqc() != null)
                    initial.startPointCurveOwner = owner.ahqc();
                else if (owner != null)
                    initial.startPointCurveOwner = owner;
            }
            return special;
        }

        // Subdivision and the Newton steps work on the NURBS form, while the domain checks below
        // read Domain from the original ICurve.
        nurbs = curve.GetNurbsForm();
        Vector3D tangent;
        List<Tuple<Curve, Surface>> pairs;
        // A false result means subdivision ran out of curve pieces, so nothing can be found.
        if (!FindCandidatePairs(nurbs, surface, tolerance, splitTolerance, out pairs))
            return new Point3D[0];
        points = new List<Point3D>();
        foreach (Tuple<Curve, Surface> tuple in pairs)
        {
            // Newton runs on the whole curve and surface, starting from the midpoints of the
            // piece's curve domain and surface U and V domains. Pieces therefore only choose start
            // values, and a solve may converge outside its own piece.
            if (NewtonIntersect(nurbs, surface, tuple.Item1.Domain.Mid, tuple.Item2.DomainU.Mid, tuple.Item2.DomainV.Mid, tolerance, out point))
            {
                point.anpo = trimCurve;
                if (owner != null && owner.ahqc() != null)
                    point.startPointCurveOwner = owner.ahqc();
                else if (owner != null)
                    point.startPointCurveOwner = owner;
                // Each of the six tests drops the point only when it lies strictly outside a bound
                // and AreEqual also rejects it against that bound, with the domain length times 10
                // as third argument. A value on a bound or inside passes.
                if (!(point.u > curve.Domain.Low) && !Utility.AreEqual(point.u, curve.Domain.Low, curve.Domain.Length * 10))
                    continue;
                if (!(point.u < curve.Domain.High) && !Utility.AreEqual(point.u, curve.Domain.High, curve.Domain.Length * 10))
                    continue;
                if (!(point.s > surface.DomainU.Low) && !Utility.AreEqual(point.s, surface.DomainU.Low, surface.DomainU.Length * 10))
                    continue;
                if (!(point.s < surface.DomainU.High) && !Utility.AreEqual(point.s, surface.DomainU.High, surface.DomainU.Length * 10))
                    continue;
                if (!(point.t > surface.DomainV.Low) && !Utility.AreEqual(point.t, surface.DomainV.Low, surface.DomainV.Length * 10))
                    continue;
                if (!(point.t < surface.DomainV.High) && !Utility.AreEqual(point.t, surface.DomainV.High, surface.DomainV.Length * 10))
                    continue;
                // Only a newly added point goes on to the angle test, so a duplicate never
                // triggers extra end-point solves.
                if (AddIfNotDuplicate(point, points, tolerance, nurbs, surface))
                {
                    // Tangent and normal come from the piece pair, evaluated at parameters that
                    // were found on the full curve and surface.
                    tangent = tuple.Item1.TangentAt(point.u);
                    Vector3D normal = tuple.Item2.Normal(point.s, point.t);
                    // This is the absolute dot product of tangent and normal. When it falls
                    // strictly between 0.0001 and 0.14, two extra solves are run from the piece's
                    // domain ends. For example, 0.05 triggers them, while 0.2 and 0 do not.
                    cosine = Math.Abs(tangent * normal);
                    if (cosine < 0.14 && cosine > 0.0001) AddEndPointIntersections(tuple.Item1, tuple.Item2, points, trimCurve, owner, tolerance);
                }
            }
        }
        return points.ToArray();
    }

    /// <summary>
    /// Tries closed-form answers for special curve and surface combinations. It reports Intersected
    /// with points, NoIntersection with an empty array, or Undetermined when the general solver
    /// must run. Line curves meet the most surface kinds. Planar entities are tested only against
    /// planar and planar tabulated surfaces. All other curves only get the lying-in-plane
    /// early-out.
    /// </summary>
    public static IntersectionResult ClassifyIntersection(ICurve curve, Surface surface, Plane plane, double tolerance, out Point3D[] points)
    {
        Curve nurbs;
        double lineTolerance;
        Line line;
        double directrixRadius;
        Geo.Segment3D segment;
        RevolvedSurface revolved;
        double centerDistance;
        PlanarSurface tabulatedPlane;
        PlanarSurface entityPlane;
        double generatrixRadius;
        PlanarSurface curvePlane;
        // points starts as an empty InitialPoint array, so every early return leaves a non-null
        // array.
        Point3D[] empty = new InitialPoint[0];
        points = empty;
        if (Utility.IsLine(curve))
        {
            if (curve is Line)
                line = (Line)curve;
            else
            {
                // A curve that Utility.IsLine accepts but that is not a Line is rebuilt from its
                // first two weighted control points cast to Point3D.
                nurbs = (Curve)curve;
                line = new Line((Point3D)nurbs.WeightedControlPoints[0], (Point3D)nurbs.WeightedControlPoints[1]);
            }
            // The analytic line tests use a much smaller tolerance; for example, a tolerance of
            // 0.001 becomes 1e-8.
            lineTolerance = tolerance * 1e-5;
            // When a plane is given, a line orthogonal to its Z axis is rejected before any
            // surface test.
            if (plane != null && Vector3D.AreOrthogonal(line.Tangent, plane.AxisZ))
                return IntersectionResult.NoIntersection;
            if (surface is PlanarSurface)
                return IntersectLinePlane(line, (PlanarSurface)surface, null, lineTolerance, out points);
            // A tabulated surface that TryGetPlanar turns into a plane is handled like a planar
            // one. The tabulated surface is passed along so the s parameter can be mapped back to
            // it.
            if (surface is TabulatedSurface && ((TabulatedSurface)surface).TryGetPlanar(out tabulatedPlane))
                return IntersectLinePlane(line, tabulatedPlane, (TabulatedSurface)surface, lineTolerance, out points);
            if (surface is TabulatedSurface)
            {
                // The generatrix is cloned before Normalize so the surface's own vector keeps its
                // length.
                Vector3D generatrix = (Vector3D)((TabulatedSurface)surface).Generatrix.Clone();
                generatrix.Normalize();
                if (Vector3D.AreParallel(line.Tangent, generatrix))
                    return IntersectionResult.NoIntersection;
            }
            // The revolved form is used only when the directrix is a circle or a circular ellipse,
            // which gives a positive radius. Otherwise the tests continue below.
            if (surface is TabulatedSurface && ((TabulatedSurface)surface).TryGetRevolved(out revolved))
            {
                directrixRadius = 0;
                if (((TabulatedSurface)surface).Directrix is Circle)
                    directrixRadius = ((Circle)((TabulatedSurface)surface).Directrix).Radius;
                else if (((TabulatedSurface)surface).Directrix is Ellipse && ((Ellipse)((TabulatedSurface)surface).Directrix).IsCircle)
                    directrixRadius = ((Ellipse)((TabulatedSurface)surface).Directrix).RadiusX;
                if (directrixRadius > 0)
                    return IntersectLineRevolved(line, revolved, (TabulatedSurface)surface, directrixRadius, lineTolerance, out points);
            }
            // Spherical surfaces, with toroidal ones tested first, only get a reject test from the
            // center's distance to the segment. For example, a torus with major radius 5 and minor
            // radius 1 rejects a segment 6.5 away. A surviving case falls through to the checks
            // below.
            if (surface is SphericalSurface)
            {
                segment = new Geo.Segment3D(line.StartPoint, line.EndPoint);
                centerDistance = ((SphericalSurface)surface).Center.DistanceTo(segment);
                if (surface is ToroidalSurface)
                {
                    if (centerDistance > ((ToroidalSurface)surface).MajorRadius + ((ToroidalSurface)surface).MinorRadius)
                        return IntersectionResult.NoIntersection;
                }
                else if (centerDistance > ((SphericalSurface)surface).Radius)
                    return IntersectionResult.NoIntersection;
            }
            // Cones pass radius 0 because IntersectLineRevolved recomputes the section radius at
            // the line's height.
            if (surface is ConicalSurface)
                return IntersectLineRevolved(line, (ConicalSurface)surface, null, 0, lineTolerance, out points);
            if (surface is CylindricalSurface)
                return IntersectLineRevolved(line, (CylindricalSurface)surface, null, ((CylindricalSurface)surface).Radius, lineTolerance, out points);
            // A revolved surface whose generatrix is a straight line parallel to the axis is
            // treated like a cylinder. Its radius is the distance between control points Pw[0,0]
            // and Pw[1,0].
            if (surface is RevolvedSurface && Utility.IsLine(((RevolvedSurface)surface).Generatrix) && Vector3D.AreParallel(((RevolvedSurface)surface).Generatrix.StartTangent, ((RevolvedSurface)surface).Axis))
            {
                generatrixRadius = ((RevolvedSurface)surface).Pw[0, 0].Euclid.DistanceTo(((RevolvedSurface)surface).Pw[1, 0].Euclid);
                return IntersectLineRevolved(line, (RevolvedSurface)surface, null, generatrixRadius, lineTolerance, out points);
            }
        }
        else if (curve is PlanarEntity)
        {
            // For a planar entity, a circle touching the plane is solved first, and parallel
            // planes mean NoIntersection. Only an exact Circle gets the touch test, not a derived
            // type. Non-parallel cases stay Undetermined.
            if (surface is PlanarSurface)
            {
                if (curve.GetType() == typeof(Circle) && TryIntersectCircleTangentPlane((Circle)curve, (PlanarSurface)surface, ref points))
                    return IntersectionResult.Intersected;
                if (Vector3D.AreParallel(((PlanarSurface)surface).Plane.AxisZ, ((PlanarEntity)curve).Plane.AxisZ))
                    return IntersectionResult.NoIntersection;
            }
            if (surface is TabulatedSurface && ((TabulatedSurface)surface).TryGetPlanar(out entityPlane))
            {
                if (curve.GetType() == typeof(Circle) && TryIntersectCircleTangentPlane((Circle)curve, entityPlane, ref points))
                    return IntersectionResult.Intersected;
                if (Vector3D.AreParallel(entityPlane.Plane.AxisZ, ((PlanarEntity)curve).Plane.AxisZ))
                    return IntersectionResult.NoIntersection;
            }
        }
        else
        {
            // A general curve lying in the plane, within tolerance times Utility.CosineTolerance,
            // is reported as NoIntersection.
            if (surface is PlanarSurface && curve.IsInPlane(((PlanarSurface)surface).Plane, tolerance * Utility.CosineTolerance))
                return IntersectionResult.NoIntersection;
            if (surface is TabulatedSurface && ((TabulatedSurface)surface).TryGetPlanar(out curvePlane))
            {
                if (curve.IsInPlane(curvePlane.Plane, tolerance * Utility.CosineTolerance))
                    return IntersectionResult.NoIntersection;
            }
        }
        return IntersectionResult.Undetermined;
    }

    /// <summary>
    /// Handles a circle whose plane is perpendicular to the surface plane and whose radius equals
    /// the center's distance to that plane, so the circle touches the plane once. The touch point
    /// is the center projected onto the plane. It is accepted only when its circle and plane
    /// parameters pass Includes with false on their domains. Then points holds that single point
    /// with v set to 0.
    /// </summary>
    static bool TryIntersectCircleTangentPlane(Circle circle, PlanarSurface planar, ref Point3D[] points)
    {
        if (Vector3D.AreOrthogonal(circle.Plane.AxisZ, planar.Plane.AxisZ) && Utility.Compare(circle.Radius, circle.Center.DistanceTo(planar.Plane)) == 0)
        {
            double u;
            double s;
            double t;
            planar.Project(circle.Center, out s, out t);
            Point3D touch = planar.PointAt(s, t);
            circle.Project(touch, out u);
            if (circle.Domain.Includes(u, false) && planar.DomainU.Includes(s, false) && planar.DomainV.Includes(t, false))
            {
                points = new Point3D[] { new InitialPoint(touch.X, touch.Y, touch.Z, u, 0, s, t) };
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Intersects the line's segment with the plane. The hit is accepted only when its line
    /// parameter and both plane parameters pass anqi on their domains. When tabulated is given, s
    /// is scaled and shifted back to the tabulated surface; for example, scaleU 2, DomainU.Low 1
    /// and s 0.25 give 1.5.
    /// </summary>
    static IntersectionResult IntersectLinePlane(Line line, PlanarSurface planar, TabulatedSurface tabulated, double tolerance, out Point3D[] points)
    {
        InitialPoint point;
        points = new Point3D[0];
        Vector3D tangent = line.Tangent;
        // A line parallel to the plane yields NoIntersection, even when it lies in the plane.
        if (Vector3D.AreOrthogonal(tangent, planar.Plane.AxisZ))
            return IntersectionResult.NoIntersection;
        Segment3D segment = new Segment3D(line.StartPoint, line.EndPoint);
        Point3D hit;
        if (segment.IntersectWith(planar.Plane, false, out hit))
        {
            double u;
            line.Project(hit, out u);
            if (line.Domain.anqi(u))
            {
                double s;
                double t;
                // The plane projection receives the reduced tolerance from ClassifyIntersection.
                planar.Project(hit, tolerance, true, out s, out t);
                if (planar.DomainU.anqi(s))
                {
                    if (planar.DomainV.anqi(t))
                    {
                        // The hit stores the line tangent as curveTx, curveTy and curveTz, with v
                        // set to 0.
                        point = new InitialPoint(hit.X, hit.Y, hit.Z, u, 0, s, t);
                        point.curveTx = tangent.X;
                        point.curveTy = tangent.Y;
                        point.curveTz = tangent.Z;
                        points = new InitialPoint[] { point };
                        // The remap runs after the point is placed in points. Because InitialPoint
                        // is a reference type, the stored entry changes too.
                        if (tabulated != null)
                        {
                            point.s *= tabulated.scaleU;
                            point.s += tabulated.DomainU.Low;
                        }
                        return IntersectionResult.Intersected;
                    }
                }
            }
        }
        return IntersectionResult.NoIntersection;
    }

    /// <summary>
    /// Intersects a line with a surface of revolution. When the line is perpendicular to the axis,
    /// the problem becomes a line against a circle of the given radius in a plane parallel to
    /// revolved.Plane. Each of the up to two hits is then validated on the line and surface
    /// domains. A line parallel to the axis is only screened for a torus or an exact
    /// CylindricalSurface, and every other case returns Undetermined.
    /// </summary>
    static IntersectionResult IntersectLineRevolved(Line line, RevolvedSurface revolved, TabulatedSurface tabulated, double radius, double tolerance, out Point3D[] points)
    {
        points = new Point3D[0];
        Geo.Vector3D tangent = line.StartTangent;
        List<Point3D> found;
        double distance;
        Plane plane;
        Point3D first;
        Point3D second;
        // axis runs from the plane origin to origin plus AxisZ. It is used for point-to-axis
        // distances and for heights along the axis.
        Geo.Segment3D axis = new Geo.Segment3D(revolved.Plane.Origin, revolved.Plane.Origin + revolved.Plane.AxisZ);
        double halfAngle;
        if (Vector3D.AreOrthogonal(tangent, revolved.Axis))
        {
            // The plane is cloned so that translating it below leaves revolved.Plane untouched.
            plane = (Plane)revolved.Plane.Clone();
            if (revolved is ToroidalSurface)
            {
                distance = line.StartPoint.DistanceTo(axis);
                // A torus is rejected when the line start is closer to the axis than major minus
                // minor radius, or farther than their sum. For example, major 5 and minor 1 accept
                // distances from 4 to 6.
                if (distance < ((ToroidalSurface)revolved).MajorRadius - ((ToroidalSurface)revolved).MinorRadius || distance > ((ToroidalSurface)revolved).MajorRadius + ((ToroidalSurface)revolved).MinorRadius)
                    return IntersectionResult.NoIntersection;
            }
            else if (revolved is SphericalSurface)
            {
                distance = line.StartPoint.DistanceTo(axis);
                if (distance > ((SphericalSurface)revolved).Radius)
                    return IntersectionResult.NoIntersection;
            }
            else if (revolved is ConicalSurface)
            {
                halfAngle = ((ConicalSurface)revolved).HalfAngle;
                // Only half-angles outside the narrow band between the two constants proceed;
                // inside it, the cone case returns Undetermined.
                if (Math.Abs(halfAngle) < 1.5707963267938965 || Math.Abs(halfAngle) > 1.5707963267958966)
                {
                    // The section radius at the line's height is derived from the cone. For
                    // example, with Radius 2 and a half-angle whose tangent is 1, apexHeight is
                    // -2. A line start projecting to height 3 on the axis then gives a radius of
                    // |(-2 - 3) * 1| = 5.
                    double apexHeight = -((ConicalSurface)revolved).Radius / Math.Tan(halfAngle);
                    double height = axis.Project(line.StartPoint);
                    radius = Math.Abs((apexHeight - height) * Math.Tan(halfAngle));
                    // A near-zero radius returns Undetermined instead of building a degenerate
                    // circle.
                    if (radius < 1e-12)
                        return IntersectionResult.Undetermined;
                    distance = plane.DistanceTo(line.StartPoint);
                }
                else
                    return IntersectionResult.Undetermined;
            }
            else
                distance = plane.DistanceTo(line.StartPoint);
            // The cloned plane is moved along its own Z axis by distance, and a full circle of the
            // given radius is built in it, from 0 to 2π.
            plane.Translate(plane.AxisZ * distance);
            Arc section = new Arc(plane, Point2D.Origin, radius, 0, 2 * Math.PI);
            // IntersectionLineCircle may leave either point null, so each point is checked
            // separately.
            if (Utility.IntersectionLineCircle(line, section, plane, false, out first, out second))
            {
                Curve sectionNurbs;
                found = new List<Point3D>();
                if (first != null)
                {
                    double u;
                    // A hit is kept only if three things hold. Its line parameter must pass anqi
                    // on the line domain. Its projection onto the surface must lie closer than
                    // radius to it. And s and t must pass anqi on the surface domains.
                    line.Project(first, out u);
                    if (line.Domain.anqi(u))
                    {
                        double s;
                        double t;
                        revolved.Project(first, tolerance, true, out s, out t);
                        if (revolved.PointAt(s, t).DistanceTo(first) < radius)
                        {
                            if (revolved.DomainU.anqi(s))
                            {
                                if (revolved.DomainV.anqi(t))
                                {
                                    InitialPoint point = new InitialPoint(first.X, first.Y, first.Z, u, 0, s, t);
                                    point.curveTx = tangent.X;
                                    point.curveTy = tangent.Y;
                                    point.curveTz = tangent.Z;
                                    // On a surface closed in U, a hit on the seam is added a
                                    // second time with s set to the opposite end of DomainU, ahead
                                    // of the point itself. For example, with DomainU [0, 2π] and s
                                    // = 0, a copy with s = 2π is added.
                                    if (revolved.IsClosedU)
                                    {
                                        if (Utility.Compare(point.s, revolved.DomainU.Low) == 0)
                                        {
                                            InitialPoint seamPoint = (InitialPoint)point.Clone();
                                            seamPoint.s = revolved.DomainU.High;
                                            found.Add(seamPoint);
                                        }
                                        else if (Utility.Compare(point.s, revolved.DomainU.High) == 0)
                                        {
                                            InitialPoint seamPoint = (InitialPoint)point.Clone();
                                            seamPoint.s = revolved.DomainU.Low;
                                            found.Add(seamPoint);
                                        }
                                    }
                                    found.Add(point);
                                }
                            }
                        }
                    }
                }
                // The second hit gets the same validation and seam handling as the first.
                if (second != null)
                {
                    double u;
                    line.Project(second, out u);
                    if (line.Domain.anqi(u))
                    {
                        double s;
                        double t;
                        revolved.Project(second, tolerance, true, out s, out t);
                        if (revolved.PointAt(s, t).DistanceTo(second) < radius)
                        {
                            if (revolved.DomainU.anqi(s))
                            {
                                if (revolved.DomainV.anqi(t))
                                {
                                    InitialPoint point = new InitialPoint(second.X, second.Y, second.Z, u, 0, s, t);
                                    point.curveTx = tangent.X;
                                    point.curveTy = tangent.Y;
                                    point.curveTz = tangent.Z;
                                    if (revolved.IsClosedU)
                                    {
                                        if (Utility.Compare(point.s, revolved.DomainU.Low) == 0)
                                        {
                                            InitialPoint seamPoint = (InitialPoint)point.Clone();
                                            seamPoint.s = revolved.DomainU.High;
                                            found.Add(seamPoint);
                                        }
                                        else if (Utility.Compare(point.s, revolved.DomainU.High) == 0)
                                        {
                                            InitialPoint seamPoint = (InitialPoint)point.Clone();
                                            seamPoint.s = revolved.DomainU.Low;
                                            found.Add(seamPoint);
                                        }
                                    }
                                    found.Add(point);
                                }
                            }
                        }
                    }
                }
                // For a tabulated surface, each s is first passed through
                // GetNurbsFormParameterFromRadian on the section's NURBS form. It is then scaled
                // by scaleU and shifted by DomainU.Low, as in IntersectLinePlane.
                if (tabulated != null)
                {
                    sectionNurbs = section.GetNurbsForm();
                    foreach (InterPoint item in found)
                    {
                        section.GetNurbsFormParameterFromRadian(item.s, out item.s, sectionNurbs);
                        item.s *= tabulated.scaleU;
                        item.s += tabulated.DomainU.Low;
                    }
                }
                points = found.ToArray();
                // If the circle was hit but both hits were rejected, the result is still
                // NoIntersection.
                if (points.Length == 0) return IntersectionResult.NoIntersection;
                return IntersectionResult.Intersected;
            }
        }
        else if (Geo.Vector3D.AreParallel(tangent, revolved.Axis))
        {
            ToroidalSurface torus;
            if (revolved is ToroidalSurface)
            {
                torus = (ToroidalSurface)revolved;
                double axisDistance = line.StartPoint.DistanceTo(axis);
                if (axisDistance < torus.MajorRadius - torus.MinorRadius || axisDistance > torus.MajorRadius + torus.MinorRadius)
                    return IntersectionResult.NoIntersection;
            }
            else if (revolved.GetType() == typeof(CylindricalSurface))
                return IntersectionResult.NoIntersection;
        }
        return IntersectionResult.Undetermined;
    }

    /// <summary>
    /// Runs two more Newton solves on a curve and surface piece pair: one from the low ends of all
    /// three domains and one from their high ends. Converged points are tagged as in
    /// IntersectCurveSurfaceTrimmed. Points that lie inside the domains, or that AreEqual accepts
    /// at a bound, go to Utility.aobt with the list and tolerance.
    /// </summary>
    static void AddEndPointIntersections(Curve curve, Surface surface, List<Point3D> points, Curve trimCurve, Surface owner, double tolerance)
    {
        InitialPoint point;
        if (NewtonIntersect(curve, surface, curve.Domain.Low, surface.DomainU.Low, surface.DomainV.Low, tolerance, out point))
        {
            point.anpo = trimCurve;
            if (owner != null && owner.ahqc() != null)
                point.startPointCurveOwner = owner.ahqc();
            else if (owner != null)
                point.startPointCurveOwner = owner;
            // The point goes on only if u, s and t each lie within their domain or AreEqual
            // accepts them at the bound, with the domain length times 10 as third argument.
            if (point.u > curve.Domain.Low || Utility.AreEqual(point.u, curve.Domain.Low, curve.Domain.Length * 10))
                if (point.u <= curve.Domain.High || Utility.AreEqual(point.u, curve.Domain.High, curve.Domain.Length * 10))
                    if (point.s >= surface.DomainU.Low || Utility.AreEqual(point.s, surface.DomainU.Low, surface.DomainU.Length * 10))
                        if (point.s <= surface.DomainU.High || Utility.AreEqual(point.s, surface.DomainU.High, surface.DomainU.Length * 10))
                            if (point.t >= surface.DomainV.Low || Utility.AreEqual(point.t, surface.DomainV.Low, surface.DomainV.Length * 10))
                                if (point.t <= surface.DomainV.High || Utility.AreEqual(point.t, surface.DomainV.High, surface.DomainV.Length * 10))
                                    Utility.aobt(point, points, tolerance);
        }
        // The second seed starts at the high ends of all three domains and uses the same tagging
        // and bounds tests.
        if (NewtonIntersect(curve, surface, curve.Domain.High, surface.DomainU.High, surface.DomainV.High, tolerance, out point))
        {
            point.anpo = trimCurve;
            if (owner != null && owner.ahqc() != null)
                point.startPointCurveOwner = owner.ahqc();
            else if (owner != null)
                point.startPointCurveOwner = owner;
            if (point.u > curve.Domain.Low || Utility.AreEqual(point.u, curve.Domain.Low, curve.Domain.Length * 10))
                if (point.u <= curve.Domain.High || Utility.AreEqual(point.u, curve.Domain.High, curve.Domain.Length * 10))
                    if (point.s >= surface.DomainU.Low || Utility.AreEqual(point.s, surface.DomainU.Low, surface.DomainU.Length * 10))
                        if (point.s <= surface.DomainU.High || Utility.AreEqual(point.s, surface.DomainU.High, surface.DomainU.Length * 10))
                            if (point.t >= surface.DomainV.Low || Utility.AreEqual(point.t, surface.DomainV.Low, surface.DomainV.Length * 10))
                                if (point.t <= surface.DomainV.High || Utility.AreEqual(point.t, surface.DomainV.High, surface.DomainV.Length * 10))
                                    Utility.aobt(point, points, tolerance);
        }
    }

    /// <summary>
    /// Subdivides the curve and the surface's split form together. Each pass marks every curve
    /// piece and surface piece whose control bounding boxes overlap or touch within tolerance,
    /// drops unmarked pieces and splits marked ones. Passes repeat while anything splits. The
    /// surviving pieces are then paired wherever their boxes still overlap.
    /// </summary>
    static bool FindCandidatePairs(Curve curve, Surface surface, double tolerance, double splitTolerance, out List<Tuple<Curve, Surface>> pairs)
    {
        LinkedListNode<Marker<Curve>> curveNode;
        LinkedList<Marker<Curve>> curves = new LinkedList<Marker<Curve>>();
        curves.AddLast((Marker<Curve>)curve);
        // The split form is stored on the surface by ahrd, so later calls reuse it.
        if (surface.shrunk == null)
            surface.ahrd();
        LinkedListNode<Marker<SplitSurface>> surfaceNode;
        LinkedList<Marker<SplitSurface>> surfaces = new LinkedList<Marker<SplitSurface>>();
        surfaces.AddLast((Marker<SplitSurface>)surface.shrunk);
        pairs = null;
        Point3D surfaceMin;
        Point3D surfaceMax;
        Point3D curveMin;
        Point3D curveMax;
        bool surfacesSplit;
        bool curvesSplit;
        do
        {
            // In this method marks are only ever set to true. A piece carried over unsplit
            // therefore stays marked.
            foreach (Marker<SplitSurface> surfaceMarker in surfaces)
            {
                surfaceMarker.Item.ControlBoundingBox(out surfaceMin, out surfaceMax);
                foreach (Marker<Curve> curveMarker in curves)
                {
                    curveMarker.Item.ControlBoundingBox(out curveMin, out curveMax);
                    if (Utility.DoOverlapOrTouch(surfaceMin, surfaceMax, curveMin, curveMax, tolerance))
                    {
                        surfaceMarker.Mark = true;
                        curveMarker.Mark = true;
                    }
                }
            }
            surfacesSplit = false;
            LinkedList<Marker<SplitSurface>> splitSurfaces = new LinkedList<Marker<SplitSurface>>();
            // The list is walked by node so unmarked pieces can be removed in place. A marked
            // piece is split with TrySplit, or kept as it is when TrySplit fails.
            surfaceNode = surfaces.First;
            do
            {
                Marker<SplitSurface> marker = surfaceNode.Value;
                if (marker.Mark)
                {
                    SplitSurface firstHalf;
                    SplitSurface secondHalf;
                    if (marker.Item.TrySplit(splitTolerance, out firstHalf, out secondHalf))
                    {
                        splitSurfaces.AddLast((Marker<SplitSurface>)firstHalf);
                        splitSurfaces.AddLast((Marker<SplitSurface>)secondHalf);
                        surfacesSplit = true;
                    }
                    else
                        splitSurfaces.AddLast(marker);
                    surfaceNode = surfaceNode.Next;
                }
                else
                {
                    LinkedListNode<Marker<SplitSurface>> nextSurface = surfaceNode.Next;
                    surfaces.Remove(surfaceNode);
                    surfaceNode = nextSurface;
                }
            }
            while (surfaceNode != null);
            // When nothing split, surfaces stays the pruned original list, and splitSurfaces is
            // discarded.
            if (surfacesSplit) surfaces = new LinkedList<Marker<SplitSurface>>(splitSurfaces);
            curvesSplit = false;
            LinkedList<Marker<Curve>> splitCurves = new LinkedList<Marker<Curve>>();
            curveNode = curves.First;
            // An empty curve list here ends the search with no pairs. It can only happen after an
            // earlier pass removed every curve piece.
            if (curves.Count == 0)
                return false;
            do
            {
                Curve piece = (Curve)curveNode.Value;
                if (curveNode.Value.Mark)
                {
                    // A marked piece for which PointGridHelper.kse returns true is kept whole.
                    // Otherwise CurveSplitter.SplitAt cuts it in two, which forces another pass.
                    if (PointGridHelper.kse(piece.ControlPoints, splitTolerance, 0))
                        splitCurves.AddLast((Marker<Curve>)piece);
                    else
                    {
                        Curve firstPart;
                        Curve secondPart;
                        CurveSplitter.SplitAt(piece, out firstPart, out secondPart);
                        splitCurves.AddLast((Marker<Curve>)firstPart);
                        splitCurves.AddLast((Marker<Curve>)secondPart);
                        curvesSplit = true;
                    }
                    curveNode = curveNode.Next;
                }
                else
                {
                    LinkedListNode<Marker<Curve>> nextCurve = curveNode.Next;
                    curves.Remove(curveNode);
                    curveNode = nextCurve;
                }
            }
            while (curveNode != null);
            if (curvesSplit) curves = new LinkedList<Marker<Curve>>(splitCurves);
        }
        while (curvesSplit | surfacesSplit);
        // The final pairing recomputes the overlaps, so a pair is listed only when its two boxes
        // meet. The list may be empty while the method still returns true.
        pairs = new List<Tuple<Curve, Surface>>();
        foreach (Marker<SplitSurface> surfaceMarker in surfaces)
        {
            SplitSurface piece = (SplitSurface)surfaceMarker;
            piece.ControlBoundingBox(out surfaceMin, out surfaceMax);
            foreach (Marker<Curve> curveMarker in curves)
            {
                curveMarker.Item.ControlBoundingBox(out curveMin, out curveMax);
                if (Utility.DoOverlapOrTouch(surfaceMin, surfaceMax, curveMin, curveMax, tolerance))
                    pairs.Add(new Tuple<Curve, Surface>((Curve)curveMarker, (Surface)piece));
            }
        }
        return true;
    }

    /// <summary>
    /// Runs at most 32 Newton steps for a point where curve(u) equals surface(s, t), starting from
    /// the given parameters. Parameters wrap on closed domains and clamp on open ones. A run stuck
    /// on a bound without progress jumps to a value taken from NurbsBase.agvc. The method returns
    /// true with point set when Utility.PointCoincidence reports that the two evaluated points
    /// coincide.
    /// </summary>
    static bool NewtonIntersect(Curve curve, Surface surface, double u, double s, double t, double tolerance, out InitialPoint point)
    {
        double nextU;
        double nextS;
        double nextT;
        Vector3D curveDerivative;
        double uLow;
        double uHigh;
        double sLow;
        double sHigh;
        double tLow;
        double tHigh;
        int iteration;
        Vector3D surfacePoint;
        Vector3D surfaceDerivativeU;
        Vector3D surfaceDerivativeV;
        int uRetries = 0;
        int sRetries = 0;
        int tRetries = 0;
        Vector3D[,] surfaceDerivatives;
        double denominator;
        double previousU = u;
        double previousS = s;
        double previousT = t;
        double previousDistance;
        Vector3D offset;
        bool improved;
        bool closedCurve = curve.IsClosed;
        uLow = curve.Domain.Low;
        uHigh = curve.Domain.High;
        bool closedU = surface.IsClosedU;
        sLow = surface.DomainU.Low;
        sHigh = surface.DomainU.High;
        bool closedV = surface.IsClosedV;
        tLow = surface.DomainV.Low;
        tHigh = surface.DomainV.High;
        // point gets a zeroed value so it is assigned on every false return.
        point = new InitialPoint(0, 0, 0, 0, 0, 0, 0);
        iteration = 0;
        previousDistance = double.MaxValue;
        for (; iteration < 32; iteration++)
        {
            Vector3D[] curveDerivatives = curve.Evaluate(u, 1);
            surfaceDerivatives = surface.Evaluate(s, t, 1);
            Vector3D curvePoint = curveDerivatives[0];
            curveDerivative = curveDerivatives[1];
            surfacePoint = surfaceDerivatives[0, 0];
            surfaceDerivativeU = surfaceDerivatives[1, 0];
            surfaceDerivativeV = surfaceDerivatives[0, 1];
            double distance;
            // offset and distance come from PointCoincidence. improved compares distance with the
            // previous iteration's value, which starts at double.MaxValue, so the first step
            // always counts as improved.
            bool coincident = Utility.PointCoincidence(surfacePoint, curvePoint, tolerance, out offset, out distance);
            improved = distance < previousDistance;
            if (coincident)
            {
                // The stored position is the surface point, and the curve's first derivative is
                // stored as curveTx, curveTy and curveTz.
                point = new InitialPoint(surfacePoint.X, surfacePoint.Y, surfacePoint.Z, u, 0, s, t);
                point.curveTx = curveDerivative.X;
                point.curveTy = curveDerivative.Y;
                point.curveTz = curveDerivative.Z;
                return true;
            }
            // Solves the linearised 3×3 system by Cramer's rule. Each parameter update is a scalar
            // triple product involving offset, divided by the shared denominator C'·(Su×Sv).
            Vector3D surfaceNormal = Vector3D.Cross(surfaceDerivativeU, surfaceDerivativeV);
            denominator = curveDerivative * surfaceNormal;
            nextU = u - surfaceDerivativeU * Vector3D.Cross(surfaceDerivativeV, offset) / denominator;
            nextS = s + surfaceDerivativeV * Vector3D.Cross(curveDerivative, offset) / denominator;
            nextT = t + curveDerivative * Vector3D.Cross(surfaceDerivativeU, offset) / denominator;
            // Step sizes are measured in model space by scaling the parameter changes by the
            // derivatives. When ParametersDontChangeSignificantly holds for both, the solve gives
            // up without a hit.
            double curveStep = ((nextU - u) * curveDerivative).Length;
            double surfaceStep = ((nextS - s) * surfaceDerivativeU + (nextT - t) * surfaceDerivativeV).Length;
            bool curveStalled = Utility.ParametersDontChangeSignificantly(curveStep, tolerance);
            bool surfaceStalled = Utility.ParametersDontChangeSignificantly(surfaceStep, tolerance);
            if (curveStalled & surfaceStalled) return false;
            // A closed curve wraps an overshoot to the other end. With domain [0, 1], nextU -0.1
            // becomes 0.9 and nextU 1.2 becomes 0.2. An open curve clamps instead, so 1.2 becomes
            // 1.
            if (closedCurve)
            {
                if (nextU < uLow)
                    nextU = uHigh - (uLow - nextU);
                else if (nextU > uHigh)
                    nextU = uLow + (nextU - uHigh);
            }
            else if (nextU < uLow)
                nextU = uLow;
            else if (nextU > uHigh)
                nextU = uHigh;
            // From the fourth iteration on, a u that repeats on a domain end without lowering the
            // distance is moved to curve.Domain.ParameterAt of the next agvc entry. uRetries
            // counts the entries used so far.
            if (iteration > 2 && nextU == previousU)
                if (nextU == uLow || nextU == uHigh)
                    if (!improved)
                    {
                        nextU = curve.Domain.ParameterAt(NurbsBase.agvc[uRetries]);
                        uRetries++;
                    }
            previousU = u;
            u = nextU;
            if (closedU)
            {
                if (nextS < sLow)
                    nextS = sHigh - (sLow - nextS);
                else if (nextS > sHigh)
                    nextS = sLow + (nextS - sHigh);
            }
            else if (nextS < sLow)
                nextS = sLow;
            else if (nextS > sHigh)
                nextS = sHigh;
            if (closedV)
            {
                if (nextT < tLow)
                    nextT = tHigh - (tLow - nextT);
                else if (nextT > tHigh)
                    nextT = tLow + (nextT - tHigh);
            }
            else if (nextT < tLow)
                nextT = tLow;
            else if (nextT > tHigh)
                nextT = tHigh;
            // s and t are retried together, only when both repeat and the distance did not drop.
            // Only the ones sitting on a domain end are reset, each with its own retry counter.
            if (iteration > 2 && nextS == previousS && nextT == previousT && !improved)
            {
                if (nextS == sLow || nextS == sHigh)
                {
                    nextS = surface.DomainU.ParameterAt(NurbsBase.agvc[sRetries]);
                    sRetries++;
                }
                if (nextT == tLow || nextT == tHigh)
                {
                    nextT = surface.DomainV.ParameterAt(NurbsBase.agvc[tRetries]);
                    tRetries++;
                }
            }
            previousS = s;
            s = nextS;
            previousT = t;
            t = nextT;
            // This iteration's distance becomes the reference for the next improved test.
            previousDistance = distance;
        }
        // After 32 iterations without coincidence the method returns false, with point still
        // zeroed.
        return false;
    }
}
