/*
 * Static geometry helpers that add to the base Utility class. They test two triangle sets for an
 * intersection, drop duplicate or opposite-running curves from a contour, pick the key points of a
 * curve, normalize and bound parameters, measure an angle against a normal, deep-copy an entity's
 * geometry arrays, and build meshes. No state is shared, so calls can come in any order.
 * CleanDuplicates passes its work to GetUniqueCurves. CreateMesh calls RegenMeshNormals and
 * RegenMeshUVFromPoints, which read normals and UVs from the input points.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Point = devDept.Eyeshot.Entities.Point;
using Region = devDept.Eyeshot.Entities.Region;

namespace devDept.Geometry
{
    /// <summary>
    /// Class extending basic Utility methods.
    /// </summary>
    public partial class UtilityEx : devDept.Geometry.Utility
    {
        /// <summary>
        /// Tests every triangle of A against every triangle of B, so cost grows as A's count times
        /// B's. It returns true at the first pair that intersects and is accepted, and adds at most
        /// one point to intersections. The caller must pass a non-null list. The result can be true
        /// with no point added when none of the six edge tests hits.
        /// </summary>
        internal static bool IntersectTriangleSets(Point3D[] A, Point3D[] B, IndexTriangle[] triangulationA, IndexTriangle[] triangulationB, bool allow_discard_points_laying_on_B, ref List<Point3D> intersections)
        {
            for (int iT3D = 0; iT3D < triangulationA.Length; iT3D++)
            {
                Point3D v0 = A[triangulationA[iT3D].V1];
                Point3D v1 = A[triangulationA[iT3D].V2];
                Point3D v2 = A[triangulationA[iT3D].V3];

                for (int jT3D = 0; jT3D < triangulationB.Length; jT3D++)
                {
                    Point3D u0 = B[triangulationB[jT3D].V1];
                    Point3D u1 = B[triangulationB[jT3D].V2];
                    Point3D u2 = B[triangulationB[jT3D].V3];

                    bool parallel;
                    // The out flag reports whether the pair was found parallel; it is only read
                    // when the two triangles intersect.
                    if (TriangleTriangleIntersection(v0, v1, v2, u0, u1, u2, out parallel))
                    {
                        // Parallel hits are normally skipped and the search goes on; a true
                        // allow_discard_points_laying_on_B accepts them as well.
                        if (parallel == false || allow_discard_points_laying_on_B)
                        {
                            Segment3D s0 = new Segment3D(v0, v1);
                            Segment3D s1 = new Segment3D(v1, v2);
                            Segment3D s2 = new Segment3D(v2, v0);

                            Segment3D t0 = new Segment3D(u0, u1);
                            Segment3D t1 = new Segment3D(u1, u2);
                            Segment3D t2 = new Segment3D(u2, u0);

                            Point3D intersection;

                                 // Edges of A are tested against B's triangle first, then edges of
                                 // B against A's; only the first edge that hits adds its point.
                                 if (s0.IntersectWith(u0, u1, u2, out intersection)) { intersections.Add(intersection); }
                            else if (s1.IntersectWith(u0, u1, u2, out intersection)) { intersections.Add(intersection); }
                            else if (s2.IntersectWith(u0, u1, u2, out intersection)) { intersections.Add(intersection); }

                            else if (t0.IntersectWith(v0, v1, v2, out intersection)) { intersections.Add(intersection); }
                            else if (t1.IntersectWith(v0, v1, v2, out intersection)) { intersections.Add(intersection); }
                            else if (t2.IntersectWith(v0, v1, v2, out intersection)) { intersections.Add(intersection); }

                            // Returning here stops both loops, so later triangle pairs are never
                            // examined even if they also intersect.
                            return true;
                        }
                    }
                }
            }

            // Reached only when no pair was accepted, including when either triangulation is
            // empty.
            return false;
        }

        /// <summary>
        /// Projects the point onto each curve only to get each curve's parameter there. The
        /// InterPoint keeps the given point's coordinates, not the projected ones, and passes 0 for
        /// the two remaining arguments.
        /// </summary>
        internal static InterPoint CreateClosestPointInterPoint(ICurve curveA, ICurve curveB, Point3D point)
        {
            double curveAParam;
            // The projected point returned by ClosestPointTo is ignored; only the out parameter is
            // kept.
            curveA.ClosestPointTo(point, out curveAParam);
            double curveBParam;
            curveB.ClosestPointTo(point, out curveBParam);

            return new InterPoint(point.X, point.Y, point.Z, curveAParam, 0, curveBParam, 0);
        }

        /// <summary>
        /// Method to remove completely overlapping ICurve entities (no one starting/ending in the middle of another)
        /// </summary>
        /// <param name="contour">The Contour to be checked</param>
        public static ICurve[] CleanDuplicates(IList<ICurve> contour)
        {
            // The discarded curves are collected into a local list that is then dropped, so
            // callers get only the surviving curves.
            IList<ICurve> discardedList = new List<ICurve>();
            return GetUniqueCurves(contour, discardedList);
        }

        /// <summary>
        /// Compares each curve only with the curves after it. When a match is found, the earlier
        /// curve is dropped and both are logged in discardedList. The later copy survives unless it
        /// matches a still later one. Example: for A, A, A the first two are dropped and the third
        /// is kept, and discardedList gets A0, A1, A1, A2.
        /// </summary>
        internal static ICurve[] GetUniqueCurves(IList<ICurve> contour, IList<ICurve> discardedList)
        {
            ICurve curve1;
            ICurve curve2;
            bool found;
            // Built in input order, so the survivors keep their original relative order.
            List<ICurve> contour_new = new List<ICurve>();

            for (int i = 0; i < contour.Count; i++)
            {
                curve1 = contour[i];
                found = false;

                // Only the first later match is used, because of the break; curves of different
                // kinds never match and fall through every branch.
                for (int j = i + 1; j < contour.Count; j++)
                {
                    curve2 = contour[j];
                    if (curve1 is Line && curve2 is Line) 
                    {
                        Line line1 = (Line)curve1;
                        Line line2 = (Line)curve2;
                        // Endpoints must match in the same order; a reversed copy of a line is not
                        // a duplicate here and is left for RemoveOpposingCurvePairs.
                        if (line1.Vertices[0] == line2.Vertices[0] && line1.Vertices[1] == line2.Vertices[1])
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Arc && curve2 is Arc)
                    {
                        Arc arc1 = (Arc)curve1;
                        Arc arc2 = (Arc)curve2;
                        // Arcs must agree exactly on center, radius, both angle bounds and both
                        // plane axes, so the same arc described with another X axis does not
                        // match.
                        if (arc1.Center == arc2.Center && arc1.Radius == arc2.Radius &&
                            arc1.angle.t0 == arc2.angle.t0 && arc1.angle.t1 == arc2.angle.t1 &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ && arc1.Plane.AxisX == arc2.Plane.AxisX)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Circle && curve2 is Circle)
                    {
                        Circle arc1 = (Circle)curve1;
                        Circle arc2 = (Circle)curve2;
                        // Full circles are compared on center, radius and normal only; their start
                        // angle is not checked.
                        if (arc1.Center == arc2.Center && arc1.Radius == arc2.Radius &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is EllipticalArc && curve2 is EllipticalArc)
                    {
                        EllipticalArc arc1 = (EllipticalArc)curve1;
                        EllipticalArc arc2 = (EllipticalArc)curve2;
                        // Compares the private radius fields directly, plus the angle bounds and
                        // both plane axes, all with exact equality.
                        if (arc1.Center == arc2.Center && arc1._radiusX == arc2._radiusX && arc1._radiusY == arc2._radiusY &&
                            arc1.angle.t0 == arc2.angle.t0 && arc1.angle.t1 == arc2.angle.t1 &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ && arc1.Plane.AxisX == arc2.Plane.AxisX)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Ellipse && curve2 is Ellipse)
                    {
                        Ellipse arc1 = (Ellipse)curve1;
                        Ellipse arc2 = (Ellipse)curve2;
                        if (arc1.Center == arc2.Center && arc1._radiusX == arc2._radiusX && arc1._radiusY == arc2._radiusY &&
                            arc1.Plane.AxisZ == arc2.Plane.AxisZ && arc1.Plane.AxisX == arc2.Plane.AxisX)
                        {
                            found = true;
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Curve && curve2 is Curve)
                    {
                        Curve spline1 = (Curve)curve1;
                        Curve spline2 = (Curve)curve2;

                        // A cheap filter on control-point count, knot count and degree; the knot
                        // values themselves are never compared.
                        if (spline1.EvalSize() == spline2.EvalSize() && spline1.KnotVector.Length == spline2.KnotVector.Length && spline1.Degree == spline2.Degree)
                        {
                            found = true;

                            for (int iCpt = 0; iCpt < spline1.EvalSize(); iCpt++)
                            {
                                if (spline1.ControlPoints[iCpt] != spline2.ControlPoints[iCpt])
                                {
                                    found = false;
                                    break;
                                }
                            }

                            // A second pass compares against the other spline's control points
                            // read backwards, so a reversed copy also counts as a duplicate.
                            if (!found)
                            {
                                found = true;

                                for (int iCpt = 0; iCpt < spline1.EvalSize(); iCpt++)
                                {
                                    if (spline1.ControlPoints[iCpt] != spline2.ControlPoints[spline1.EvalSize() - 1 - iCpt])
                                    {
                                        found = false;
                                        break;
                                    }
                                }
                            }
                        }

                        // found is only set inside the size check, so splines that fail it stay
                        // false from the reset at the top of the outer loop.
                        if (found)
                        {
                            discardedList.Add(curve1);
                            discardedList.Add(curve2);
                            break;
                        }
                    }
                }

                // A curve with no later duplicate is kept, which is why the last copy of each
                // group survives.
                if (!found)
                    contour_new.Add(curve1);
            }

            // An empty contour gives an empty array.
            return contour_new.ToArray();
        }

        /// <summary>
        /// Method to remove overlapping ICurve entities ( duplicates with opposite orientation)
        /// </summary>
        /// <param name="contour">The Contour to be checked</param>
        internal static ICurve[] RemoveOpposingCurvePairs(IList<ICurve> contour, IList<ICurve> commonCurves)
        {
            ICurve curve1;
            ICurve curve2;
            // Removals are made on this copy while the loops read the unchanged input, so the
            // indices of the scan never shift.
            List<ICurve> newContour = new List<ICurve>(contour);

            // A curve already removed can still be paired again with a later curve. List.Remove
            // then finds nothing, yet the curve is added to commonCurves a second time.
            for (int i = 0; i < contour.Count; i++)
            {
                curve1 = contour[i];
                bool found = false;

                for (int j = i + 1; j < contour.Count; j++)
                {
                    curve2 = contour[j];

                    if (curve1 is Line && curve2 is Line)
                    {
                        Line line1 = (Line)curve1;
                        Line line2 = (Line)curve2;

                        // A pair matches only when each line's start is the other's end, so two
                        // identical lines running the same way are kept.
                        if (line1.Vertices[0].Equals(line2.Vertices[1]) && line2.Vertices[0].Equals(line1.Vertices[1]))
                        {
                            // Remove deletes the first element that compares equal, and
                            // commonCurves receives both members of the pair.
                            newContour.Remove(curve1);
                            newContour.Remove(curve2);
                            commonCurves.Add(curve1);
                            commonCurves.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Circle && curve2 is Circle)
                    {
                        Circle c1 = (Circle)curve1;
                        Circle c2 = (Circle)curve2;

                        // Circles pair when they share center and radius, have opposite normals,
                        // and the first one's start point is the second one's end point.
                        if (c1.Center.Equals(c2.Center) && c1.Radius == c2.Radius && Vector3D.AreOpposite(c1.Plane.AxisZ, c2.Plane.AxisZ) && c1.StartPoint.Equals(c2.EndPoint))
                        {
                            newContour.Remove(curve1);
                            newContour.Remove(curve2);
                            commonCurves.Add(curve1);
                            commonCurves.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Ellipse && curve2 is Ellipse)
                    {
                        Ellipse e1 = (Ellipse)curve1;
                        Ellipse e2 = (Ellipse)curve2;

                        // The same test as for circles, with both radii compared; the endpoint is
                        // compared with == here rather than with Equals.
                        if (e1.Center.Equals(e2.Center) && e1.RadiusX == e2.RadiusX && e1.RadiusY == e2.RadiusY && Vector3D.AreOpposite(e1.Plane.AxisZ, e2.Plane.AxisZ) && e1.StartPoint == e2.EndPoint)
                        {
                            newContour.Remove(curve1);
                            newContour.Remove(curve2);
                            commonCurves.Add(curve1);
                            commonCurves.Add(curve2);
                            break;
                        }
                    }
                    else if (curve1 is Curve && curve2 is Curve)
                    {
                        Curve spline1 = (Curve)curve1;
                        Curve spline2 = (Curve)curve2;

                        // Only reversed control-point order counts here; a spline identical to
                        // another in the same direction is not paired.
                        if (spline1.EvalSize() == spline2.EvalSize() && spline1.KnotVector.Length == spline2.KnotVector.Length && spline1.Degree == spline2.Degree)
                        {
                            found = true;
                            for (int iCpt = 0; iCpt < spline1.EvalSize() ; iCpt++)
                            {
                                // Example: with 3 control points, index 0 is compared with the
                                // other's 2, 1 with 1, and 2 with 0.
                                if (spline1.ControlPoints[iCpt] != spline2.ControlPoints[spline1.EvalSize() - 1 - iCpt])
                                {
                                    found = false;
                                    break;
                                }
                            }

                            if (found)
                            {
                                newContour.Remove(curve1);
                                newContour.Remove(curve2);
                                commonCurves.Add(curve1);
                                commonCurves.Add(curve2);
                                break;
                            }
                        }
                    }
                }
            }

            // Returns the curves that found no opposite partner, in their input order.
            return newContour.ToArray();
        }

        /// <summary>
        /// Returns the points that define a curve's shape. A point gives itself, a polyline gives
        /// its vertices, and a composite gives the joints of its sub-curves. Any other curve gives
        /// only its start and end, so an arc's bulge is not represented.
        /// </summary>
        public static Point3D[] GetSignificantPointsOnICurve(ICurve contour)
        {
            if (contour is Point)
            {
                // Builds a new Point3D from the end point's coordinates rather than returning the
                // end point object itself.
                return new Point3D[1] { new Point3D(contour.EndPoint.X, contour.EndPoint.Y, contour.EndPoint.Z) };
            }
            else if (contour is LinearPath)
            {
                // The polyline's own vertex array is returned, not a copy, so changing the result
                // changes the entity.
                return ((LinearPath)contour).Vertices;
            }
            else if( contour is CompositeCurve)
            {
                List<Point3D> contourPoints = new List<Point3D>();

                // Each sub-curve adds its start, or all its vertices but the last; the next
                // sub-curve's start supplies that shared joint.
                foreach (var entity in ((CompositeCurve)contour).CurveList)
                {
                    if (entity is LinearPath)
                    {
                        contourPoints.AddRange(((LinearPath)entity).Vertices);
                        // Example: a line A→B followed by a polyline B, C, D adds A, then B and C,
                        // and the composite end D is appended below, giving A, B, C, D.
                        contourPoints.RemoveAt(contourPoints.Count - 1);
                    }
                    else
                        contourPoints.Add(entity.StartPoint);
                }

                // The last sub-curve's end point is never added inside the loop, so it comes from
                // the composite's own end point.
                contourPoints.Add(contour.EndPoint);

                return contourPoints.ToArray();
            }
            else
            {
                // Every other curve type falls here, including lines, arcs and splines.
                return new Point3D[2] { contour.StartPoint, contour.EndPoint };
            }
        }

        /// <summary>
        /// Maps coord onto the min to max range as a fraction. Example: coord 5 in 0 to 10 gives
        /// 0.5, and coord 15 gives 1.5 before bounding.
        /// </summary>
        internal static float ComputeNormalizedParameter(double coord, double min, double max)
        {
            float textureCoord = 0.0f;
            // When min equals max the divider is 0 and the division is skipped, so the value stays
            // 0.
            float divider = (float)(max - min);
            if (divider != 0)
                textureCoord = (float)(coord - min) / divider;

            
            // The value is passed by ref with bounds 0 and 1, so LimitRange can adjust it in
            // place.
            LimitRange(0, ref textureCoord, 1);

            return textureCoord;
        }

        /// <summary>
        /// Builds a probe point by moving point0OnTriang along mainNormal. It then returns the
        /// absolute angle at point2plane between the direction to the probe and the direction to
        /// point0OnTriang. The points array must not be empty, since element 0 is always read.
        /// </summary>
        internal static double ComputeAngleToNormal(Point3D[] points, Point3D point2plane, Point3D pointOnNormal, Point3D point0OnTriang, Vector3D mainNormal)
        {
            double dist, auxDist;
            double minDist = double.MaxValue;
            double max = 0.0;
            int index = 0;

            // Both tests write the same index. For each point, a new largest distance to
            // pointOnNormal overrides a new smallest distance to point2plane.
            for (int i = 0; i < points.Length; i++)
            {
                dist = Math.Abs(pointOnNormal.DistanceTo(points[i]));
                auxDist = Math.Abs(point2plane.DistanceTo(points[i]));
                if (auxDist < minDist)
                {
                    minDist = auxDist;
                    index = i;
                }

                if (dist > max)
                {
                    max = dist;
                    index = i;
                }
            }

            // Element 0 is always included as a second candidate for the largest distance.
            int indexDist0 = 0;

            // The offset length is the larger of the distances from pointOnNormal to the chosen
            // point and to the first point.
            double maxDist = Math.Max(Math.Abs(pointOnNormal.DistanceTo(points[index])), Math.Abs(pointOnNormal.DistanceTo(points[indexDist0])));

            // Three times that distance along mainNormal puts the probe well away from the
            // triangle; the length of mainNormal also scales the offset.
            Vector3D normal_offset = mainNormal * maxDist * 3;
            Point3D points_normal = point0OnTriang + normal_offset;

            // Both directions start at point2plane and are normalized, so only their directions
            // affect the angle.
            Vector3D line_slope = new Vector3D(point2plane, points_normal);
            Vector3D line_slope_0 = new Vector3D(point2plane, point0OnTriang);

            line_slope.Normalize();
            line_slope_0.Normalize();

            // If point2plane coincides with either endpoint, that direction has zero length and
            // the angle cannot be measured meaningfully.
            return Math.Abs(Vector3D.AngleBetween(line_slope, line_slope_0));
        }

        /// <summary>
        /// Gives entity_new its own geometry arrays, filled with clones of original_entity's
        /// elements, so the two no longer share them. Both arguments must be the same concrete
        /// type, because original_entity is cast to the type of entity_new. For a Brep they must
        /// also have the same numbers of edges, faces and inner face sets.
        /// </summary>
        internal static void CloneEntityGeometry(Entity original_entity, Entity entity_new)
        {
            // Both properties are copied only when the new entity has no PropertyX yet; an
            // existing value is kept.
            if (entity_new.PropertyX == null)
            {
                entity_new.PropertyX = (Point3D)((Point2D)original_entity.PropertyX).Clone();
                entity_new.PropertyY = (Point3D)((Point2D)original_entity.PropertyY).Clone();
            }

            // Type tests run in this order and only the first matching branch runs.
            if (entity_new is Brep)
            {
                Brep brepOld = (Brep)original_entity;
                Brep brep = (Brep)entity_new;
                int iFaid;
                //mange edges
                for (int iEdge = 0; iEdge < brepOld.Edges.Length; iEdge++)
                {
                    var edgeOld = brepOld.Edges[iEdge];
                    Entity curveOld = (Entity)edgeOld.Curve;
                    // Edges whose curve has no vertices are skipped and keep whatever curve data
                    // the new Brep already holds.
                    if (curveOld.Vertices != null && curveOld.Vertices.Length > 0)
                    {
                        var edgeNew = brep.Edges[iEdge];
                        Entity curveNew = (Entity)edgeNew.Curve;
                        int nVets = curveOld.Vertices.Length;
                        curveNew.Vertices = new Point3D[nVets];
                        for (int iVet = 0; iVet < nVets; iVet++)
                            curveNew.Vertices[iVet] = (Point3D)((Point2D)curveOld.Vertices[iVet]).Clone();

                    }
                }
                //end manage edges

                for (iFaid = 0; iFaid < brepOld.Faces.Length; iFaid++)
                {
                    // Each face gets a new tessellation array of the same length holding cloned
                    // meshes, and only then are its properties regenerated from the original face.
                    brep.Faces[iFaid].Tessellation = new Mesh[brepOld.Faces[iFaid].Tessellation.Length];

                    for (int i = 0; i < brep.Faces[iFaid].Tessellation.Length; i++)
                    {
                        brep.Faces[iFaid].Tessellation[i] = (Mesh)brepOld.Faces[iFaid].Tessellation[i].Clone();
                    }
                    // Called per face after its meshes are replaced, always with the arguments
                    // false, null and 0.
                    Brep.RegenBrepProperties(brepOld.Faces[iFaid], brep.Faces[iFaid], false, null, 0);
                }

                // Inner face sets are treated the same way as the outer faces, set by set, matched
                // by index.
                for (int iInner = 0; iInner < brepOld.Inners.Length; iInner++)
                {
                    Brep.Face[] rOldFaids = brepOld.Inners[iInner];
                    Brep.Face[] rFaids = brep.Inners[iInner];

                    for (iFaid = 0; iFaid < rOldFaids.Length; iFaid++)
                    {
                        rFaids[iFaid].Tessellation = new Mesh[rOldFaids[iFaid].Tessellation.Length];

                        for (int i = 0; i < rFaids[iFaid].Tessellation.Length; i++)
                        {
                            rFaids[iFaid].Tessellation[i] = (Mesh)rOldFaids[iFaid].Tessellation[i].Clone();
                        }
                        Brep.RegenBrepProperties(rOldFaids[iFaid], rFaids[iFaid], false, null, 0);
                    }
                }
            }
            else if (entity_new is Surface)
            {
                Surface srfOld = (Surface)original_entity;
                Surface surface = (Surface)entity_new;

                // Null arrays on the original are skipped, leaving the new entity's array as it
                // is.
                if (srfOld.Vertices != null)
                {
                    surface.Vertices = new Point3D[srfOld.Vertices.Length];
                    for (int i = 0; i < surface.Vertices.Length; i++)
                        surface.Vertices[i] = (Point3D)((Point2D)srfOld.Vertices[i]).Clone();
                }

                // Writes the private triangle field directly, unlike the Bar, Joint and Region
                // branches below, which go through Triangles.
                if (srfOld.Triangles != null)
                {
                    surface._triangles = new IndexTriangle[srfOld.Triangles.Length];
                    for (int i = 0; i < surface._triangles.Length; i++)
                        surface._triangles[i] = (IndexTriangle)((IndexLine)srfOld._triangles[i]).Clone();
                }

            }
            else if (entity_new is Bar)
            {
                Bar srfOld = (Bar)original_entity;
                Bar bar = (Bar)entity_new;

                if (srfOld.Vertices != null)
                {
                    bar.Vertices = new Point3D[srfOld.Vertices.Length];
                    for (int i = 0; i < bar.Vertices.Length; i++)
                        bar.Vertices[i] = (Point3D)((Point2D)srfOld.Vertices[i]).Clone();
                }

                if (srfOld.Triangles != null)
                {
                    bar.Triangles = new IndexTriangle[srfOld.Triangles.Length];
                    for (int i = 0; i < bar.Triangles.Length; i++)
                        bar.Triangles[i] = (IndexTriangle)((IndexLine)srfOld.Triangles[i]).Clone();
                }

            }
            else if (entity_new is Joint)
            {
                Joint srfOld = (Joint)original_entity;
                Joint joint = (Joint)entity_new;

                if (srfOld.Vertices != null)
                {
                    joint.Vertices = new Point3D[srfOld.Vertices.Length];
                    for (int i = 0; i < joint.Vertices.Length; i++)
                        joint.Vertices[i] = (Point3D)((Point2D)srfOld.Vertices[i]).Clone();
                }

                if (srfOld.Triangles != null)
                {
                    joint.Triangles = new IndexTriangle[srfOld.Triangles.Length];
                    for (int i = 0; i < joint.Triangles.Length; i++)
                        joint.Triangles[i] = (IndexTriangle)((IndexLine)srfOld.Triangles[i]).Clone();
                }

            }
            else if (entity_new is Region)
            {
                Region poliOld = (Region)original_entity;
                Region poly = (Region)entity_new;

                if (poliOld.Vertices != null)
                {
                    poly.Vertices = new Point3D[poliOld.Vertices.Length];
                    for (int i = 0; i < poly.Vertices.Length; i++)
                        poly.Vertices[i] = (Point3D)((Point2D)poliOld.Vertices[i]).Clone();
                }

                if (poliOld.Triangles != null)
                {
                    poly.Triangles = new IndexTriangle[poliOld.Triangles.Length];
                    for (int i = 0; i < poly.Triangles.Length; i++)
                        poly.Triangles[i] = (IndexTriangle)((IndexLine)poliOld.Triangles[i]).Clone();
                }
            }
            else if (entity_new is ICurve && (!(entity_new is LinearPath) && !(entity_new is Line)))
            {
                // Curves other than lines and polylines only get their vertex array copied; lines,
                // polylines and any other entity type are left unchanged.
                Entity original = original_entity;
                Entity copy = entity_new;

                if (original.Vertices != null)
                {
                    copy.Vertices = new Point3D[original.Vertices.Length];
                    for (int i = 0; i < copy.Vertices.Length; i++)
                        copy.Vertices[i] = (Point3D)((Point2D)original.Vertices[i]).Clone();
                }
            }
        }

        /// <summary>
        /// Clones each element into a new array of the same length; an empty source gives an empty
        /// array.
        /// </summary>
        internal static Point3D[] ClonePoints(IReadOnlyList<Point3D> source)
        {
            Point3D[] dest = new Point3D[source.Count];

            for (int i = 0; i < source.Count; i++)
            {
                dest[i] = (Point3D)source[i].Clone();
            }

            return dest;
        }

        /// <summary>
        /// Builds a mesh whose kind, set by natureMesh, decides the vertex type, the triangle type
        /// and how normals and texture coordinates are filled. Smooth and rich kinds need every
        /// point to be a PointNormalUv, because normals and UVs are read from pts.
        /// </summary>
        internal static Mesh CreateMesh(Point3D[] pts, IndexTriangle[] triangs, Mesh.natureType natureMesh, float u0, float du, float v0, float dv, Entity entity, Color? setColor, bool dontComputeEdges)
        {
            // Without an entity that has a material, rich kinds fall back to their plain or smooth
            // forms, so no texture coordinates are built.
            if (entity == null || entity.MaterialName == null)
                switch (natureMesh)
                {
                    case Mesh.natureType.RichPlain:
                        natureMesh = Mesh.natureType.Plain;
                        break;
                    case Mesh.natureType.RichSmooth:
                        natureMesh = Mesh.natureType.Smooth;
                        break;
                }

            // The kind used here is the one possibly downgraded above.
            Mesh m = new Mesh(natureMesh);

            int numPointsInMesh = pts.Length;
            m.Vertices = new Point3D[numPointsInMesh];
            for (int p = 0; p < numPointsInMesh; p++)
            {
                Point3D point = pts[p];
                // Multicolor kinds store every vertex as a PointRGB tinted Beige. The other kinds
                // copy only the coordinates, so any normal or UV data on the input points is not
                // kept on the vertices.
                if (natureMesh == Mesh.natureType.MulticolorPlain || natureMesh == Mesh.natureType.MulticolorSmooth)
                    m.Vertices[p] = new PointRGB(point.X, point.Y, point.Z, Color.Beige.R, Color.Beige.G, Color.Beige.B);
                else
                    m.Vertices[p] = new Point3D(point.X, point.Y, point.Z);
            }

            var np = triangs.Length;
            m.Triangles = new IndexTriangle[np];
            for (int i = 0; i < np; i++)
            {
                IndexTriangle face = triangs[i];
                // Smooth and rich triangles reuse the vertex indices as their normal and texture
                // indices, which works because normals and UVs are stored one per vertex.
                switch (natureMesh)
                {
                    case Mesh.natureType.Plain:
                    case Mesh.natureType.MulticolorPlain:
                        m.Triangles[i] = new IndexTriangle(face.V1, face.V2, face.V3);
                        break;
                    case Mesh.natureType.ColorPlain:
                        // Color comes from setColor when given, otherwise from the entity when its
                        // color method is byEntity, otherwise black.
                        if (setColor != null)
                            m.Triangles[i] = new ColorTriangle(face.V1, face.V2, face.V3, setColor.Value.R, setColor.Value.G, setColor.Value.B);
                        else if (entity != null && entity.ColorMethod == Entity.colorMethodType.byEntity)
                            m.Triangles[i] = new ColorTriangle(face.V1, face.V2, face.V3, entity.Color.R, entity.Color.G, entity.Color.B);
                        else
                            m.Triangles[i] = new ColorTriangle(face.V1, face.V2, face.V3, 0, 0, 0);
                        break;
                    case Mesh.natureType.RichPlain:
                        // A rich plain triangle uses its second index triple as texture indices,
                        // matching one UV per vertex.
                        m.Triangles[i] = new RichTriangle(face.V1, face.V2, face.V3, face.V1, face.V2, face.V3);
                        break;
                    case Mesh.natureType.Smooth:
                    case Mesh.natureType.MulticolorSmooth:
                        // The second index triple selects per-vertex normals, which
                        // RegenMeshNormals fills below.
                        m.Triangles[i] = new SmoothTriangle(face.V1, face.V2, face.V3, face.V1, face.V2, face.V3);
                        break;
                    case Mesh.natureType.ColorSmooth:
                        if (setColor != null)
                            m.Triangles[i] = new ColorSmoothTriangle(face.V1, face.V2, face.V3, face.V1, face.V2, face.V3, setColor.Value.R, setColor.Value.G, setColor.Value.B);
                        else if (entity != null && entity.ColorMethod == Entity.colorMethodType.byEntity)
                            m.Triangles[i] = new ColorSmoothTriangle(face.V1, face.V2, face.V3, face.V1, face.V2, face.V3, entity.Color.R, entity.Color.G, entity.Color.B);
                        else
                            m.Triangles[i] = new ColorSmoothTriangle(face.V1, face.V2, face.V3, face.V1, face.V2, face.V3, 0, 0, 0);
                        break;
                    case Mesh.natureType.RichSmooth:
                        m.Triangles[i] = new RichSmoothTriangle(face.V1, face.V2, face.V3, face.V1, face.V2, face.V3, face.V1, face.V2, face.V3);
                        break;
                }
            }


            // Plain kinds let the mesh compute its normals from the triangles. Smooth kinds take
            // them from the input points, and rich kinds also fill UVs.
            switch (natureMesh)
            {
                case Mesh.natureType.Plain:
                case Mesh.natureType.ColorPlain:
                case Mesh.natureType.MulticolorPlain:
                    m.UpdateNormals();
                    break;
                case Mesh.natureType.Smooth:
                case Mesh.natureType.ColorSmooth:
                case Mesh.natureType.MulticolorSmooth:
                    // Reads normals from pts rather than m.Vertices, because the vertices built
                    // above no longer carry normals.
                    RegenMeshNormals(m, pts);
                    break;
                case Mesh.natureType.RichSmooth:
                    RegenMeshNormals(m, pts);
                    RegenMeshUVFromPoints(m, pts, u0, du, v0, dv);
                    break;
                case Mesh.natureType.RichPlain:
                    m.UpdateNormals();
                    RegenMeshUVFromPoints(m, pts, u0, du, v0, dv);
                    break;
            }

            // Edges are computed unless the caller opts out, for example to save time on meshes
            // whose edges are not needed.
            m.EdgeStyle = Mesh.edgeStyleType.Free;
            if (dontComputeEdges == false)
                m.ComputeEdges();

            // Copies the entity's attributes onto the mesh, after the triangle colors were already
            // chosen above.
            if (entity != null)
                m.CopyAttributes(entity);

            // The bounding box is updated after all vertices are set, and the regen mode is set to
            // compile only.
            m.UpdateBoundingBox(null);

            m.RegenMode = regenType.CompileOnly;

            return m;
        }

        /// <summary>
        /// Fills one normal per point, in the same order as the mesh vertices. It throws an invalid
        /// cast if any point is not a PointNormalUv.
        /// </summary>
        private static void RegenMeshNormals(Mesh m, Point3D[] pts)
        {
            var ptsCount = pts.Length;
            m.Normals = new Vector3D[ptsCount];
            for (int i = 0; i < ptsCount; i++)
            {
                // Each normal is taken from the point's Normal property.
                m.Normals[i] = ((PointNormalUv)pts[i]).Normal;
            }
        }

        /// <summary>
        /// Writes one texture coordinate per point by scaling the point's U and V by du and dv and
        /// offsetting them by u0 and v0.
        /// </summary>
        private static void RegenMeshUVFromPoints(Mesh m, Point3D[] pts, float u0, float du, float v0, float dv)
        {
            int indexNorm = pts.Length;
            m.TextureCoords = new PointF[indexNorm];

            for (int i = 0; i < indexNorm; i++)
            {
                PointNormalUv point = (PointNormalUv)pts[i];
                // Example: u0 = 0, du = 2 and U = 0.25 give a texture U of 0.5; V is mapped the
                // same way with v0 and dv.
                m.TextureCoords[i] = new PointF(u0 + (float)point.U * du, v0 + ((float)(point.V) * dv));
            }
        }
    }
}
