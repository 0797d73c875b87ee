/*
 * Converts planar outlines into triangle meshes with the TriangleNET library, tests boxes and
 * meshes for overlap, picks key points off curves, and counts or lists the entities in a drawing.
 * Triangulation works only on X and Y. The indexed-contour path labels each vertex with the
 * caller's index and afterwards rewrites the triangles to those labels. The mesh overlap test
 * first checks whether a vertex of one mesh lies inside the other, then intersects every unique
 * edge of each mesh with every triangle of the other. The statistics methods recurse through block
 * references by looking up their block by name. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using devDept.Eyeshot;
using TriangleNet;
using TriangleNet.Geometry;
using TriangleNet.Meshing;
using TriangleNet.Smoothing;
using Point = TriangleNet.Geometry.Point;

namespace devDept.Geometry
{
    public partial class UtilityEx : Utility
    {
        /// <summary>
        /// Performs a triangulation on a planar polygon.
        /// </summary>
        /// <param name="inputGeometry">Planar polygon geometry. Holes are supported.</param>
        /// <param name="co"><see cref="ConstraintOptions"/> object. Can be null.</param>
        /// <param name="qo"><see cref="QualityOptions"/> object.</param>
        /// <param name="smoother">null, <see cref="SimpleSmoother"/> or <see cref="LaplacianSmoother"/>.</param>
        /// <param name="smoothingPasses">Ignored if null is passed in the previous <paramref name="smoother"/>.</param>
        /// <returns>The triangulated <see cref="devDept.Eyeshot.Entities.Mesh"/>. Null in case of any error.</returns>
        [CLSCompliant(false)]
        public static Eyeshot.Entities.Mesh Triangulate(TriangleNet.Geometry.Polygon inputGeometry, TriangleNet.Meshing.ConstraintOptions co, TriangleNet.Meshing.QualityOptions qo, ISmoother smoother, int smoothingPasses)
        {
            // Every exception inside the try turns into a null result. This includes an invalid
            // polygon, the cast below, or a call on a null smoother when smoothingPasses is
            // positive.
            try
            {
                // The cast to the concrete TriangleNet.Mesh expects the library to return that
                // type. If it does not, the InvalidCastException is caught and the method returns
                // null.
                TriangleNet.Mesh tMesh = (TriangleNet.Mesh)inputGeometry.Triangulate(co, qo);
                // With zero or negative passes the loop body never runs, so smoother may be null
                // in that case.
                for (int i = 0; i < smoothingPasses; i++)
                    smoother.Smooth(tMesh);

                // Vertices are copied in the order the mesh enumerates them, with Z left at 0. The
                // triangle indices P0–P2 below are used directly as positions in this array, so
                // they must match that enumeration order.
                int iPoint = 0;
                Point3D[] retVert = new Point3D[tMesh.Vertices.Count];
                foreach (TriangleNet.Geometry.Vertex v in tMesh.Vertices)
                    retVert[iPoint++] = new Point3D(v.X, v.Y);

                iPoint = 0;
                // iPoint was reset above so it can be reused as the write position for triangles.
                IndexTriangle[] retTri = new IndexTriangle[tMesh.Triangles.Count];
                foreach (TriangleNet.Topology.Triangle t in tMesh.Triangles)
                    retTri[iPoint++] = new IndexTriangle(t.P0, t.P1, t.P2);

                Eyeshot.Entities.Mesh retVal = new Eyeshot.Entities.Mesh(retVert, retTri);

                return retVal;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Performs a triangulation on a planar polygon.
        /// </summary>
        /// <param name="points">List of points of the planar polygon.</param>
        /// <param name="nature">Smooth mesh creates smooth normals.</param>
        /// <returns>The triangulated <see cref="devDept.Eyeshot.Entities.Mesh"/>. Null in case of any error.</returns>
        /// <remarks>The current implementation triangulates all the points.</remarks>
        public static Eyeshot.Entities.Mesh Triangulate(IList<Point3D> points, Eyeshot.Entities.Mesh.natureType nature = Eyeshot.Entities.Mesh.natureType.Plain)
        {
            // Only points are added, with no segments. The library therefore triangulates the
            // whole point set, which is the limitation the remarks describe. Z is dropped here,
            // and a null or failing points list throws before the try is reached.
            TriangleNet.Geometry.Polygon p = new TriangleNet.Geometry.Polygon();
            p.Points.Capacity = points.Count;
            foreach (Point3D pnt in points)
                p.Points.Add(new TriangleNet.Geometry.Vertex(pnt.X, pnt.Y));

            try
            {
                // The default Triangulate call uses no constraint or quality options, so it is not
                // asked to add vertices.
                var tMesh = p.Triangulate();
                var index_triangles = new IndexTriangle[tMesh.Triangles.Count];

                var i = 0;
                // Smooth and SmoothWithSharpCreases get SmoothTriangle instances. Every other
                // nature gets plain IndexTriangle instances.
                switch(nature)
                {
                    case Eyeshot.Entities.Mesh.natureType.Smooth:
                    case Eyeshot.Entities.Mesh.natureType.SmoothWithSharpCreases:
                        {
                            foreach (var t in tMesh.Triangles)
                                index_triangles[i++] = new SmoothTriangle(t.P0, t.P1, t.P2);

                            break;
                        }
                    default:
                        {
                            foreach (var t in tMesh.Triangles)
                                index_triangles[i++] = new IndexTriangle(t.P0, t.P1, t.P2);

                            break;
                        }
                }

                // The mesh keeps the caller's original 3D points, including Z. The triangle
                // indices refer to positions in that list, so this relies on the triangulator
                // numbering vertices in input order without adding or removing any.
                var res = new Eyeshot.Entities.Mesh(points.ToArray(), index_triangles);

                return res;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// On success, retTri holds the triangulator's own vertex indices and retPoints holds its
        /// vertices in its own order. On any exception both arrays are empty rather than null and
        /// the result is false. tMesh stays null if the exception came from the Triangulate call
        /// itself.
        /// </summary>
        private static bool TryTriangulatePolygon(out Point2D[] retPoints, out IndexTriangle[] retTri, TriangleNet.Geometry.Polygon pol, out IMesh tMesh)
        {
            // A SegmentSplitting value of 2 tells TriangleNET not to split segments. Together with
            // the absence of quality options, this keeps every mesh vertex one of the input
            // vertices, which TryTriangulateContours depends on when it casts vertices to
            // IndexedVertex.
            ConstraintOptions co = new ConstraintOptions
            {
                SegmentSplitting = 2
            };
            // tMesh is assigned before the try so the out parameter is set on every path,
            // including the catch.
            tMesh = null;

            try
            {
                tMesh = pol.Triangulate(co);

                int i = 0;
                retTri = new IndexTriangle[tMesh.Triangles.Count];
                foreach (TriangleNet.Topology.Triangle t in tMesh.Triangles)
                {
                    retTri[i++] = new IndexTriangle(t.P0, t.P1, t.P2);
                }

                i = 0;
                retPoints = new Point2D[tMesh.Vertices.Count];

                // The type of the first vertex decides the output. Vertices built as IndexedVertex
                // keep their Z value through a Point3D stored in the Point2D array, and other
                // vertices become plain Point2D. An empty mesh makes First throw, which is handled
                // as a failure.
                if (tMesh.Vertices.First() is IndexedVertex)
                {
                    foreach (IndexedVertex p in tMesh.Vertices)
                    {
                        retPoints[i++] = new Point3D(p.X, p.Y, p.Z);
                    }
                }
                else
                {
                    foreach (TriangleNet.Geometry.Vertex p in tMesh.Vertices)
                    {
                        retPoints[i++] = new Point2D(p.X, p.Y);
                    }
                }
            }
            catch
            {
                // Failure returns empty arrays, so callers can rely on both out values being
                // non-null.
                retPoints = new Point2D[0];
                retTri = new IndexTriangle[0];
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each contour is expected to be closed, with the last entry repeating the first. Only the
        /// first Count-1 entries become vertices, and each vertex is tagged with its
        /// ComponentOwner.Index so the triangles can be translated back to the caller's numbering
        /// afterwards.
        /// </summary>
        internal static bool TryTriangulateContours(IList<ComponentOwner> outerContour, IList<IList<ComponentOwner>> holesContours, bool simple, out Point2D[] retPoints, out IndexTriangle[] retTri)
        {
            List<Point2D> outer = new List<Point2D>();
            TriangleNet.Geometry.Polygon p = new TriangleNet.Geometry.Polygon();

            int i;
            IndexedVertex[] outerv;
            int j = 0;
            // Example: a square given as A,B,C,D,A (Count 5) produces four IndexedVertex entries,
            // A through D, each carrying its own Index.
            outerv = new IndexedVertex[outerContour.Count - 1];
            for (i = 0; i < outerContour.Count - 1; i++)
            {
                Point2D pnt = outerContour[i].Position;
                outer.Add(pnt);
                outerv[i] = new IndexedVertex(pnt.X, pnt.Y, outerContour[i].Index);
            }
            // The point list is closed again with the first position only for the convexity test.
            // The vertex array passed to AddContour stays open.
            outer.Add(outerContour[0].Position);

            // The outer contour is added with marker 0 and the hole flag false, together with the
            // convexity result computed from the closed list.
            p.AddContour(outerv, j, false, IsPolygonConvex(outer));

            if (holesContours != null)
            {
                IndexedVertex[] outerh;
                List<Point2D> holes;
                int k;
                foreach (var holes_contour in holesContours)
                {
                    outerh = new IndexedVertex[holes_contour.Count - 1];
                    holes = new List<Point2D>();
                    for (k = 0; k < holes_contour.Count - 1; k++)
                    {
                        Point2D pnt = holes_contour[k].Position;
                        holes.Add(pnt);
                        outerh[k] = new IndexedVertex(pnt.X, pnt.Y, holes_contour[k].Index);
                    }
                    holes.Add(holes_contour[0].Position);

                    // j is incremented before each hole, so holes get markers 1, 2, 3 and so on in
                    // list order, and no hole shares marker 0 with the outer contour.
                    j++;
                    p.AddContour(outerh, j, true, IsPolygonConvex(holes));
                }
            }

            TriangleNet.Geometry.Vertex[] ra;
            int l;
            IMesh tMesh;
            // If triangulation fails, the empty arrays and false are returned unchanged, so the
            // remapping below never runs on a null mesh.
            bool res= TryTriangulatePolygon(out retPoints, out retTri, p, out tMesh);
            if (!res)
                return res;

            // The vertices are copied into an array so the triangle's P0–P2 positions can index
            // them. Each triangle in retTri is then overwritten with the caller's indices. For
            // example, if the vertex tagged 17 ends up at position 3, a triangle (3,0,1) becomes
            // (17, Index of 0, Index of 1). retPoints still follows the triangulator's order.
            ra = tMesh.Vertices.ToArray();
            l = 0;
            foreach (TriangleNet.Topology.Triangle t in tMesh.Triangles)
            {
                int i1 = ((IndexedVertex)ra[t.P0]).Index;
                int i2 = ((IndexedVertex)ra[t.P1]).Index;
                int i3 = ((IndexedVertex)ra[t.P2]).Index;
                retTri[l++] = new IndexTriangle(i1, i2, i3);
            }

            return res;
        }

        /// <summary>
        /// Projects the contours onto the XY plane by dropping Z, then hands them to the Point2D
        /// Triangulate overload. An empty holes list is passed on as null, the same as no holes at
        /// all.
        /// </summary>
        internal static bool TryTriangulateProjected(IList<Point3D> outerContour, IList<IList<Point3D>> holesContours, bool simple, out Point2D[] retPoints, out IndexTriangle[] retTri)
        {
            int i;
            Point2D[] outerpoints = new Point2D[outerContour.Count];
            for (i = 0; i < outerContour.Count; i++)
            {
                // Unlike TryTriangulateContours, every entry is copied here, including a repeated
                // closing point if the caller supplies one.
                outerpoints[i] = new Point2D(outerContour[i].X, outerContour[i].Y);
            }
            int j;
            IList<IList<Point2D>> holespoints;
            if (holesContours != null && holesContours.Count > 0)
            {
                holespoints = new List<IList<Point2D>>();
                for (i = 0; i < holesContours.Count; i++)
                {
                    holespoints.Add(new Point2D[holesContours[i].Count]);
                    for (j = 0; j < holesContours[i].Count; j++)
                    {
                        holespoints[i][j] = new Point2D(holesContours[i][j].X, holesContours[i][j].Y);
                    }
                }
            }
            else
                holespoints = null;

            return Triangulate(outerpoints, holespoints, simple, out retPoints, out retTri);
        }

        /// <summary>
        /// Performs a check on two axis-aligned bounding boxes to determine if they are overlapping or touching.
        /// </summary>
        /// <param name="firstMin">The minimum vertex of the first bounding box.</param>
        /// <param name="firstMax">The maximum vertex of the first bounding box</param>
        /// <param name="secondMin">The minimum vertex of the second bounding box.</param>
        /// <param name="secondMax">The maximum vertex of the second bounding box</param>
        /// <returns>True if two bounding boxes are overlapping or touching.</returns>
        public static bool DoOverlapOrTouch(Point2D firstMin, Point2D firstMax, Point2D secondMin, Point2D secondMax)
        {
            // Each box is reduced to its center and half sizes. The boxes meet when, on both axes,
            // the distance between centers is at most the sum of the half sizes. Example:
            // [0,2]×[0,2] and [2,4]×[1,3] have centers 2 apart in X with half widths summing to 2,
            // and 1 apart in Y with half heights summing to 2, so the result is true.
            double widthFirstHalf = (firstMax.X - firstMin.X) / 2, heightFirstHalf = (firstMax.Y - firstMin.Y) / 2;
            double centerXFirstRect = firstMin.X + widthFirstHalf, centerYFirstRect = firstMin.Y + heightFirstHalf;

            double widthSecondHalf = (secondMax.X - secondMin.X) / 2, heightSecondHalf = (secondMax.Y - secondMin.Y) / 2;
            double centerXSecondRect = secondMin.X + widthSecondHalf, centerYSecondRect = secondMin.Y + heightSecondHalf;

            double distanceX = centerXSecondRect - centerXFirstRect;
            double distanceY = centerYSecondRect - centerYFirstRect;

            // Using <= rather than < is what makes boxes that only share an edge or a corner count
            // as touching.
            return Math.Abs(distanceX) <= widthFirstHalf + widthSecondHalf && Math.Abs(distanceY) <= heightFirstHalf + heightSecondHalf;
        }

        /// <summary>
        /// Determines if two meshes intersect or have one entirely enclosed by the other.
        /// </summary>
        /// <param name="first">The first mesh.</param>
        /// <param name="second">The second mesh.</param>
        /// <returns>True if the meshes overlap or touch, and false otherwise.</returns>
        public static bool DoOverlapOrTouch(Eyeshot.Entities.Mesh first, Eyeshot.Entities.Mesh second)
        {
            return MeshesOverlap(first, second, true);
        }

        /// <summary>
        /// Determines if two meshes intersect (touching doesn't count as overlapping), or have one entirely enclosed by the other.
        /// </summary>
        /// <param name="first">The first mesh.</param>
        /// <param name="second">The second mesh.</param>
        /// <returns>True if the meshes overlap (touching doesn't count as overlapping), and false otherwise.</returns>
        public static bool DoOverlap(Eyeshot.Entities.Mesh first, Eyeshot.Entities.Mesh second)
        {
            return MeshesOverlap(first, second, false);
        }

        internal static bool MeshesOverlap(Eyeshot.Entities.Mesh first, Eyeshot.Entities.Mesh second, bool considerTouching)
        {
            // Both boxes are refreshed first because BoxSize is read next to derive the
            // tolerances.
            first.UpdateBoundingBox(null);
            second.UpdateBoundingBox(null);

            // The tolerance scales with the mesh: it is one millionth of the box diagonal, so a
            // diagonal of 100 gives 0.0001.
            double tollerance = first.BoxSize.Diagonal * 0.000001;
            Plane fp;
            // The vertex containment test is run only for meshes that do not report being a solid
            // of revolution. For those meshes, only the edge and triangle test below can find an
            // overlap.
            if (!first.isRevolutionSolid(tollerance, out fp))
            {
                // This tests the second mesh's vertices against the first mesh. It catches the
                // second mesh lying wholly inside the first, which the edge test below cannot
                // detect when no surfaces cross.
                if (IsAnyVertexInside(second, first))
                    return true;
            }

            double tollerance1 = second.BoxSize.Diagonal * 0.000001;
            Plane sp;
            if (!second.isRevolutionSolid(tollerance1, out sp))
            {
                if (IsAnyVertexInside(first, second))
                    return true;
            }

            // When neither containment test finds a vertex inside, the answer comes from edge and
            // triangle intersections. considerTouching selects whether contact-only hits count.
            bool retVal;
            if (considerTouching)
                retVal = TrianglesOverlapOrTouch(first.Vertices, second.Vertices, first.Triangles, second.Triangles);
            else
                retVal = TrianglesOverlapStrict(first.Vertices, second.Vertices, first.Triangles, second.Triangles);

            return retVal;
        }

        internal static bool IsAnyVertexInside(Eyeshot.Entities.Mesh m1, Eyeshot.Entities.Mesh m2)
        {
            // Returns as soon as one vertex is inside. An m1 with no vertices gives false.
            for (int i = 0; i < m1.Vertices.Length; i++)
            {
                if (m2.IsPointInside(m1.Vertices[i]))
                    return true;
            }
            return false;
        }

        internal static bool TrianglesOverlapOrTouch(Point3D[] first, Point3D[] second, IndexTriangle[] tc1, IndexTriangle[] tc2)
        {
            return TrianglesOverlap(first, second, tc1, tc2, true);
        }

        internal static bool TrianglesOverlapStrict(Point3D[] first, Point3D[] second, IndexTriangle[] tc1, IndexTriangle[] tc2)
        {
            return TrianglesOverlap(first, second, tc1, tc2, false);
        }

        internal static bool TrianglesOverlap(Point3D[] first, Point3D[] second, IndexTriangle[] tc1, IndexTriangle[] tc2, bool considerTouching)
        {

            //check the edges of the first mesh against triangles of the second.
            int[,] l1 = GetEdgesWithoutDuplicates(tc1.ToList(), first.Length);
            // l1 holds one row per unique edge, with the two vertex indices in columns 0 and 1.
            // Each edge is tested against every triangle of the other mesh, so the cost grows as
            // edges times triangles.
            for (int k = 0; k < l1.GetLength(0); k++)
            {
                Segment3D seg = new Segment3D(first[l1[k, 0]], first[l1[k, 1]]);
                for (int i = 0; i < tc2.Length; i++)
                {
                    if (seg.IntersectWith(second[tc2[i].V1], second[tc2[i].V2], second[tc2[i].V3], out Point3D p))
                    {
                        // In strict mode a hit that lies at an end of the tested segment or on an
                        // edge of the hit triangle counts as touching and is skipped.
                        if (!considerTouching)
                        {
                            Segment3D seg1, seg2, seg3;
                            seg1 = new Segment3D(second[tc2[i].V1], second[tc2[i].V2]);
                            seg2 = new Segment3D(second[tc2[i].V2], second[tc2[i].V3]);
                            seg3 = new Segment3D(second[tc2[i].V3], second[tc2[i].V1]);
                            // The tolerances are relative to the length of each segment, for
                            // example 1e-5 for a segment of length 10. ClosestPointTo returns a
                            // parameter that PointAt converts back to a point, giving the hit's
                            // distance to each edge of the triangle.
                            if (Point3D.AreEqual(p, seg.P0, seg.Length * 1e-6) || Point3D.AreEqual(p, seg.P1, seg.Length * 1e-6) ||
                                Point3D.AreEqual(p, seg1.PointAt(seg1.ClosestPointTo(p)), seg1.Length * 1e-6) ||
                                Point3D.AreEqual(p, seg2.PointAt(seg2.ClosestPointTo(p)), seg2.Length * 1e-6) ||
                                Point3D.AreEqual(p, seg3.PointAt(seg3.ClosestPointTo(p)), seg3.Length * 1e-6))
                                continue;
                        }
                        // The first hit that is not skipped ends the search. In touching mode, any
                        // hit does.
                        return true;
                    }
                }
            }

            //now check edges of the second mesh against triangles of the first.
            int[,] l2 = GetEdgesWithoutDuplicates(tc2.ToList(), second.Length);
            // Both directions are needed because crossing surfaces may have an edge of only one
            // mesh passing through a face of the other.
            for (int k = 0; k < l2.GetLength(0); k++)
            {
                Segment3D seg = new Segment3D(second[l2[k, 0]], second[l2[k, 1]]);
                for (int i = 0; i < tc1.Length; i++)
                {
                    if (seg.IntersectWith(first[tc1[i].V1], first[tc1[i].V2], first[tc1[i].V3], out Point3D p))
                    {
                        if (!considerTouching)
                        {
                            Segment3D seg1, seg2, seg3;
                            seg1 = new Segment3D(first[tc1[i].V1], first[tc1[i].V2]);
                            seg2 = new Segment3D(first[tc1[i].V2], first[tc1[i].V3]);
                            seg3 = new Segment3D(first[tc1[i].V3], first[tc1[i].V1]);
                            if (Point3D.AreEqual(p, seg.P0, seg.Length * 1e-6) || Point3D.AreEqual(p, seg.P1, seg.Length * 1e-6) ||
                                Point3D.AreEqual(p, seg1.PointAt(seg1.ClosestPointTo(p)), seg1.Length * 1e-6) ||
                                Point3D.AreEqual(p, seg2.PointAt(seg2.ClosestPointTo(p)), seg2.Length * 1e-6) ||
                                Point3D.AreEqual(p, seg3.PointAt(seg3.ClosestPointTo(p)), seg3.Length * 1e-6))
                                continue;
                        }
                        return true;
                    }
                }
            }
            // No edge of either mesh reached the other in a way that counts for the chosen mode.
            return false;
        }

        internal static InterPoint CreateIntersectionPoint(Eyeshot.Entities.ICurve item1, Eyeshot.Entities.ICurve item2, Point3D p)
        {
            // The curve parameters are found by projecting p onto each curve, so p should lie on
            // or near both curves. The remaining InterPoint arguments are passed as 0.
            double par1, par2;
            item1.ClosestPointTo(p, out par1);
            item2.ClosestPointTo(p, out par2);
            return new InterPoint(p.X, p.Y, p.Z, par1, 0, par2, 0);
        }

        /// <summary>
        /// Retrieves the significant points on a contour, such as vertices for a polyline and end points for a line or an arc.
        /// </summary>
        /// <param name="contour">The contour.</param>
        /// <returns></returns>
        public static Point3D[] GetSignificantPointsOnICurve(Eyeshot.Entities.ICurve contour)
        {
            // A Point entity yields a single new point built from its EndPoint coordinates.
            if (contour is Eyeshot.Entities.Point)
                return new Point3D[] { new Point3D(contour.EndPoint.X, contour.EndPoint.Y, contour.EndPoint.Z) };
            if (contour is Eyeshot.Entities.LinearPath lp)
            {
                return lp.Vertices;
            }
            else if (contour is Eyeshot.Entities.CompositeCurve list)
            {
                // Example: a composite of a line A→B, a polyline B,C,D and an arc D→E. The line
                // adds A. The polyline adds B,C,D and then drops D. The arc adds D. The final
                // EndPoint adds E, giving A,B,C,D,E.
                List<Point3D> retVal = new List<Point3D>();
                foreach (var item in list.CurveList)
                {
                    if (item is Eyeshot.Entities.LinearPath linear)
                    {
                        retVal.AddRange(linear.Vertices);
                        retVal.RemoveAt(retVal.Count - 1); //do not include the end of the polyline - it's also the beginning of the next one
                    }
                    else //arc or line as start point
                    {
                        retVal.Add(item.StartPoint);
                    }
                }
                // The loop adds only start points, so the curve's overall end is appended once
                // here.
                retVal.Add(contour.EndPoint);
                return retVal.ToArray();
            }
            else
            {
                // Any other curve, such as a line or an arc, is represented by its two end points.
                return new Point3D[] { contour.StartPoint, contour.EndPoint };
            }
        }

        internal static float ComputeNormalizedParameter(double current, double min, double max)
        {
            float t = 0;
            // The range width is computed in double and then narrowed to float.
            float diff = (float)(max - min);
            // When min equals max, t stays 0 instead of dividing by zero. Example: current 7, min
            // 5 and max 9 give 2/4 = 0.5.
            if (diff != 0)
                t = (float)(current - min) / diff;

            // t is passed to LimitRange with 0 and 1 as bounds before being returned.
            Utility.LimitRange(0f, ref t, 1f);

            return t;
        }

        internal static double ComputeArcAngle(Point3D[] verts, Point3D start, Point3D end, Point3D toCheck, Vector3D viewDir)
        {
            // Despite its name, furthest ends up as the index of the vertex nearest to start,
            // because its test keeps the smaller distance. furthestDist2Index is the vertex
            // farthest from toCheck. verts must not be empty, since index 0 is read below
            // regardless.
            int furthest = 0;
            double furthestDist = double.MaxValue;
            double furthestDist2 = 0.0;
            int furthestDist2Index = 0;
            for (int i = 0; i < verts.Length; i++)
            {
                double t = Math.Abs(toCheck.DistanceTo(verts[i]));
                double value = Math.Abs(start.DistanceTo(verts[i]));
                if (value < furthestDist)
                {
                    furthestDist = value;
                    furthest = i;
                }
                if (t > furthestDist2)
                {
                    furthestDist2 = t;
                    furthestDist2Index = i;
                }
            }

            // z is the larger of toCheck's distances to those two chosen vertices.
            double z = Math.Max(Math.Abs(toCheck.DistanceTo(verts[furthestDist2Index])),
                Math.Abs(toCheck.DistanceTo(verts[furthest])));
            // pt2 lies beyond end along viewDir at three times z. The returned angle is measured
            // at start, between start→pt2 and start→end. Example: start at the origin, end
            // (1,0,0), viewDir (0,0,1) and z 1 give pt2 (1,0,3), so the angle is atan(3), about
            // 71.6 degrees.
            Point3D pt2 = end + viewDir * z * 3;

            Vector3D vect = new Vector3D(start, pt2);
            Vector3D toCheckVect = new Vector3D(start, end);

            vect.Normalize();
            toCheckVect.Normalize();

            double angle = Math.Abs(Vector3D.AngleBetween(vect, toCheckVect));

            return angle;
        }

        /// <summary>
        /// Gets statistics about the entities contained in a list.
        /// </summary>
        /// <param name="entityList">List of entities</param>
        /// <param name="blocks">Associated blocks collection</param>
        /// <param name="entitiesCount">Total <see cref="devDept.Eyeshot.Entities.Entity"/> count</param>
        /// <param name="verticesCount">Total vertices count</param>
        /// <param name="trianglesCount">Total triangles count</param>
        /// <param name="blocksDetails">Reference to <see cref="Dictionary{Block, Dictionary{Type, int}}"/> that will contain block details.</param>
        /// <returns></returns>
        public static Dictionary<Type, int> GetEntitiesStats(IList<Eyeshot.Entities.Entity> entityList, BlockKeyedCollection blocks, out int entitiesCount, out int verticesCount, out int trianglesCount, Dictionary<Block, Dictionary<Type, int>> blocksDetails = null)
        {
            // Top-level entities add to both the type counts and the entity total. The contents of
            // a referenced block add only their vertices and triangles, because CountEntity is
            // called for them with ignoreCountIncrement set.
            Dictionary<Type, int> result = new Dictionary<Type, int>();
            entitiesCount = verticesCount = trianglesCount = 0;

            foreach (var ent in entityList)
            {
                CountEntity(ent, blocks, result, ref entitiesCount, ref verticesCount, ref trianglesCount, false);
            }

            // The counts are ordered by the type's full name and copied into a new dictionary.
            // That is the order AppendEntityCounts walks them in.
            result = result.OrderBy((a) => a.Key.ToString()).ToDictionary(a => a.Key, a => a.Value);

            // Each block is also counted on its own, and nested references inside it are still
            // expanded because blocks is passed along. The dictionary must not already contain any
            // of these blocks, since Add throws on a duplicate key.
            if (blocksDetails != null)
            {
                Dictionary<Type, int> blockTypes;
                int blockEntitiesCount, blockVerticesCount, blockTrianglesCount;
                foreach (var block in blocks)
                {
                    blockTypes = new Dictionary<Type, int>();
                    blockEntitiesCount = blockVerticesCount = blockTrianglesCount = 0;

                    foreach (var blockEntity in block.Entities)
                    {
                        CountEntity(blockEntity, blocks, blockTypes, ref blockEntitiesCount, ref blockVerticesCount, ref blockTrianglesCount, false);
                    }

                    blockTypes = blockTypes.OrderBy((a) => a.Key.ToString()).ToDictionary(a => a.Key, a => a.Value);
                    blocksDetails.Add(block, blockTypes);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets counting stats about the entities contained in a list.
        /// </summary>
        /// <param name="entityList">List of entities</param>
        /// <param name="blocks">Associated blocks collection</param>
        /// <param name="showTotals">Should total entities count, vertices count and triangles count be included?</param>
        /// <param name="showBlocksDetails">Should blocks details be included?</param>
        /// <returns></returns>
        [Obsolete("Use the method that accepts all the master collections instead.")]
        public static String GetEntitiesStats(IList<Eyeshot.Entities.Entity> entityList, BlockKeyedCollection blocks, bool showTotals, bool showBlocksDetails = false)
        {
            // Layers, materials, text styles and line types are passed as null with
            // showCollectionsItems false. The sections that read them are therefore never reached.
            return GetEntitiesStats(entityList, null, blocks, null, null, null, showTotals, showBlocksDetails, false);
        }

        /// <summary>
        /// Gets counting stats about the entities contained in a list.
        /// </summary>
        /// <param name="entityList">List of <see cref="Eyeshot.Entities.Entity"/></param>
        /// <param name="layers">Associated collection of <see cref="Layer"/></param>
        /// <param name="blocks">Associated collection of <see cref="Block"/></param>
        /// <param name="materials">Associated collection of <see cref="Graphics.Material"/></param>
        /// <param name="textStyles">Associated collection of <see cref="TextStyle"/></param>
        /// <param name="lineTypes">Associated collection of <see cref="LinePattern"/></param>
        /// <param name="showTotals">Should total entities counting, vertices counting and triangles counting be included?</param>
        /// <param name="showBlocksDetails">Should details about blocks be included? Note that <paramref name="blocks"/> won't be printed if this is enabled.</param>
        /// <param name="showCollectionsItems">Should items in collections be included?</param>
        /// <returns></returns>
        public static String GetEntitiesStats(IList<Eyeshot.Entities.Entity> entityList, LayerKeyedCollection layers, BlockKeyedCollection blocks, MaterialKeyedCollection materials, TextStyleKeyedCollection textStyles, LineTypeKeyedCollection lineTypes, bool showTotals, bool showBlocksDetails = false, bool showCollectionsItems = false)
        {
            // The dictionary is allocated only when block details are wanted. Passing null skips
            // the per-block counting pass inside GetEntitiesStats.
            Dictionary<Block, Dictionary<Type, int>> blocksDetails = null;
            if (showBlocksDetails)
                blocksDetails = new Dictionary<Block, Dictionary<Type, int>>();

            int entitiesCount, verticesCount, trianglesCount;

            Dictionary<Type, int> result = GetEntitiesStats(entityList, blocks, out entitiesCount, out verticesCount, out trianglesCount, blocksDetails);

            string separator = Eyeshot.Localization.Strings.ToolTip_SeparatorLine;
            StringBuilder res = new StringBuilder();
            // Output order: separator, one line per type, optional totals, a closing separator,
            // then optional collection sections, the layers, the block definitions list, and
            // finally the per-block breakdowns.
            res.AppendLine(separator);

            AppendEntityCounts(result, res);

            if (showTotals)
            {
                res.AppendLine(separator);
                res.AppendLine(Eyeshot.Localization.Strings.ToolTip_OverallCounting);
                res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_ElementCount, Eyeshot.Localization.Strings.GenericSet_Entities, entitiesCount));
                res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_ElementCount, Eyeshot.Localization.Strings.GenericSet_Vertices, verticesCount));
                res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_ElementCount, Eyeshot.Localization.Strings.GenericSet_Triangles, trianglesCount));
            }

            // Append, not AppendLine, is used here so the text ends on the separator with no
            // trailing newline when nothing else follows. Later sections start with their own
            // AppendLine.
            res.Append(separator);

            if (showCollectionsItems)
            {
                res.AppendLine();
                AppendCollectionSection(Eyeshot.Localization.Strings.GenericSet_Materials, materials, res, separator);
                AppendCollectionSection(Eyeshot.Localization.Strings.GenericSet_TextStyles, textStyles, res, separator);
                AppendCollectionSection(Eyeshot.Localization.Strings.GenericSet_LineTypes, lineTypes, res, separator);

                res.AppendLine();
                // Layers must be non-null whenever showCollectionsItems is true, because Count is
                // read here.
                res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_Layers, layers.Count));
                res.AppendLine(separator);

                string layerStr;
                foreach (var l in layers)
                {
                    layerStr = String.Format(Eyeshot.Localization.Strings.ToolTip_Layer, l.Name, l.Color);
                    if (!string.IsNullOrEmpty(l.MaterialName))
                        layerStr += Eyeshot.Localization.Strings.ToolTip_LayerMaterial + l.MaterialName;
                    if (!String.IsNullOrEmpty(l.LineTypeName))
                        layerStr += Eyeshot.Localization.Strings.ToolTip_LayerLineType + l.LineTypeName;
                    // The layer text built so far, including any material and line type suffixes,
                    // becomes the first argument of the line-weight format. That format therefore
                    // decides where the weight appears.
                    layerStr = String.Format(Eyeshot.Localization.Strings.ToolTip_LayerLineWeight, layerStr, l.LineWeight);
                    res.AppendLine(layerStr);
                }

                // The plain block list is left out when details are shown, because the detail
                // section below lists every block with its counts.
                if (!showBlocksDetails)
                {
                    AppendCollectionSection(Eyeshot.Localization.Strings.GenericSet_BlockDefinitions, blocks, res, separator);
                }
            }

            if (showBlocksDetails)
            {
                res.AppendLine();
                res.AppendLine();
                res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_BlockDefinitions, blocks.Count));
                res.AppendLine(separator);
                if (blocksDetails != null)
                {
                    foreach (var block in blocksDetails)
                    {
                        res.AppendLine(Eyeshot.Localization.Strings.ToolTip_BlockDefinition + block.Key.Name);
                        AppendEntityCounts(block.Value, res);
                        res.AppendLine(separator);
                    }
                }
            }

            return res.ToString();
        }

        /// <summary>
        /// Writes a header with the set name and item count, then one key per line. A null key
        /// produces an empty line, so the line count still matches the header.
        /// </summary>
        private static void AppendCollectionSection<T>(string setName, EyeshotKeyedCollection<T> collection, StringBuilder res, string separator)
            where T : Graphics.IKeyedCollectionItem<T>
        {
            res.AppendLine();
            res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_Collection, setName, collection.Count));
            res.AppendLine(separator);

            foreach (var i in collection)
            {
                res.AppendLine(i.GetKey() ?? String.Empty);
            }
        }

        private static void AppendEntityCounts(Dictionary<Type, int> resultTypes, StringBuilder res)
        {
            foreach (var p in resultTypes)
            {
                // Only the last dot-separated part of the full type name is printed, so
                // devDept.Eyeshot.Entities.Mesh appears as Mesh.
                string[] al = p.Key.ToString().Split('.');
                string el = al.Last();
                res.AppendLine(String.Format(Eyeshot.Localization.Strings.ToolTip_ElementCount, el, p.Value));
            }
        }

        /// <summary>
        /// When ignoreCountIncrement is true, as for entities inside a referenced block, the type
        /// table and entity total are left alone. Vertices and triangles are still added.
        /// </summary>
        private static void CountEntity(Eyeshot.Entities.Entity ent, BlockKeyedCollection blocks, Dictionary<Type, int> typesCount, ref int entitiesCount, ref int verticesCount, ref int trianglesCount, bool ignoreCountIncrement)
        {
            Type t = ent.GetType();

            if (!ignoreCountIncrement)
            {
                entitiesCount++;

                if (typesCount.ContainsKey(t))
                    typesCount[t] += 1;
                else
                    typesCount.Add(t, 1);
            }

            // The referenced block is found by a linear, case-insensitive name search. Only the
            // first match is expanded, and its entities are counted recursively, which also
            // follows nested references.
            if (blocks != null)
            {
                if (ent is Eyeshot.Entities.BlockReference br)
                {
                    foreach (var b in blocks)
                    {
                        if (b.Name.Equals(br.BlockName, StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var blockEntity in b.Entities)
                            {
                                CountEntity(blockEntity, blocks, typesCount, ref entitiesCount, ref verticesCount, ref trianglesCount, true);
                            }
                            break;
                        }
                    }
                }
            }

            // Vertices are added for every entity with a non-null array, block references
            // included, separately from the triangles added for their block's contents.
            if (ent.Vertices != null)
                verticesCount += ent.Vertices.Length;

            // A Triangle counts as one triangle and a Quad as two. The returns simply end the
            // method once the entity's triangles are known.
            if (ent is Eyeshot.Entities.Triangle)
            {
                trianglesCount++;
                return;
            }

            if (ent is Eyeshot.Entities.Quad)
            {
                trianglesCount += 2;
                return;
            }

            // Joint, Bar, Mesh and Region contribute the length of their triangle array. A null
            // array adds nothing.
            if (ent is Eyeshot.Entities.Joint j)
            {
                var ind = j.Triangles;
                if (ind != null)
                {
                    trianglesCount += ind.Length;
                    return;
                }
            }
            else if (ent is Eyeshot.Entities.Bar b2)
            {
                var ind = b2.Triangles;
                if (ind != null)
                {
                    trianglesCount += ind.Length;
                    return;
                }
            }
            else if (ent is Eyeshot.Entities.Mesh m3)
            {
                var ind = m3.Triangles;
                if (ind != null)
                {
                    trianglesCount += ind.Length;
                    return;
                }
            }
            else if (ent is Eyeshot.Entities.Region ring)
            {
                var ind = ring.Triangles;
                if (ind != null)
                    trianglesCount += ind.Length;
            }
        }

        /// <summary>
        /// includedTypes filters by exact runtime type, so subclasses of a listed type are not
        /// collected. An excluded entity returns before block expansion, so an excluded
        /// BlockReference also hides its contents.
        /// </summary>
        private static void CollectEntitiesByType(Eyeshot.Entities.Entity ent, Dictionary<string, Eyeshot.Block> blocks, Dictionary<Type, IList<Eyeshot.Entities.Entity>> typesCount, ref int entitiesCount, List<Type> includedTypes)
        {
            Type t = ent.GetType();

            if (includedTypes != null && includedTypes.Count > 0)
            {
                if (!includedTypes.Contains(t))
                    return;
            }

            // Unlike CountEntity, block contents here are counted and listed just like top-level
            // entities.
            entitiesCount++;

            if (typesCount.ContainsKey(t))
                typesCount[t].Add(ent);
            else
            {
                var l = new List<Eyeshot.Entities.Entity>() { ent };
                typesCount.Add(t, l);
            }

            if (blocks != null)
            {
                // Only the exact BlockReference type is expanded. The block name is matched with a
                // case-sensitive Equals, unlike the case-insensitive match in CountEntity.
                if (t == typeof(Eyeshot.Entities.BlockReference))
                {
                    Eyeshot.Entities.BlockReference br = (Eyeshot.Entities.BlockReference)ent;
                    foreach (var b in blocks)
                    {
                        if (b.Key.Equals(br.BlockName))
                        {
                            foreach (var blockEntity in b.Value.Entities)
                            {
                                CollectEntitiesByType(blockEntity, blocks, typesCount, ref entitiesCount, includedTypes);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the entities in a list sorted by type.
        /// </summary>
        /// <param name="entityList">List of entities</param>
        /// <param name="blocks">Associated blocks collection</param>
        /// <param name="includedTypes">Can be used to limit the retrieved types.</param>
        /// <returns></returns>
        public static Dictionary<Type, IList<Eyeshot.Entities.Entity>> GetEntitiesByType(IList<Eyeshot.Entities.Entity> entityList, Dictionary<string, Eyeshot.Block> blocks, List<Type> includedTypes = null)
        {
            // Entities are grouped by exact runtime type. An entity inside a block appears once
            // for each reference that reaches it. The entity total is only kept internally and is
            // not returned.
            Dictionary<Type, IList<Eyeshot.Entities.Entity>> typesCount = new Dictionary<Type, IList<Eyeshot.Entities.Entity>>();
            int entitiesCount = 0;

            foreach (var ent in entityList)
            {
                CollectEntitiesByType(ent, blocks, typesCount, ref entitiesCount, includedTypes);
            }

            return typesCount;
        }

        #region DRAW

        /// <summary>
        /// Draws the axis-aligned bounding box defined by two corners when the DRAW_BBOXES symbol is defined.
        /// </summary>
        /// <param name="context">The context used for drawing.</param>
        /// <param name="min">The minimum corner of the box.</param>
        /// <param name="max">The maximum corner of the box.</param>
        [Conditional("DRAW_BBOXES")]
        public static void DrawBoundingBox(Graphics.RenderContextBase context, Point3D min, Point3D max)
        {
            // Because of the Conditional attribute, calls to this method, including evaluation of
            // their arguments, are omitted unless DRAW_BBOXES is defined. A null corner simply
            // draws nothing.
            if (min == null || max == null)
                return;

            // The drawing treats corners 0–3 and 4–7 as two face loops, with corner i joined to
            // corner i+4.
            var corners = GetBoundingBoxCorners(min, max);
            context.DrawLineLoop(new Point3D[] { corners[0], corners[1], corners[2], corners[3] });
            context.DrawLineLoop(new Point3D[] { corners[4], corners[5], corners[6], corners[7] });
            // DrawLines takes the points in pairs, so these eight points make the four edges
            // connecting the two faces.
            context.DrawLines(new Point3D[] { corners[0], corners[4], corners[1], corners[5], corners[2], corners[6], corners[3], corners[7] });
        }
        #endregion
    }
}
