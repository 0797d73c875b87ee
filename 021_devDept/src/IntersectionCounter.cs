/*
 * Decides whether a point lies inside a triangle mesh by counting distinct crossings of a ray with
 * its triangles: an odd count means inside. CountCrossings clears the visited sets, skips
 * triangles that ComputeSign rules out, intersects the ray with each remaining triangle, and lets
 * LoopInTriangle drop repeated crossings through a shared vertex or edge using the barycentric u,
 * v of the hit. The visited sets are instance fields, so one instance runs one count at a time.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using static devDept.Geometry.UtilityEx;

/// <summary>
/// Computes whether a point is inside or outside a mesh.
/// </summary>
internal sealed class IntersectionCounter {
    #region Private fields

    protected IList<Point3D> Points;
    protected IList<IndexTriangle> Triangles;
    /// <summary>
    /// May be null; when set, any hit within 1e-6 of one of these lines makes the result -1.
    /// </summary>
    protected IList<IndexLine> Lines;
    
    /// <summary>
    /// Edges are keyed by their smaller vertex index, and the list holds the larger ones. Vertices
    /// are kept sorted so BinarySearch can find them. Both sets are cleared at the start of each
    /// count.
    /// </summary>
    private Dictionary<int, List<int>> usedPoints = new Dictionary<int, List<int>>();
    private List<int> verticsTouched = new List<int>();

    #endregion

    public IntersectionCounter(IList<Point3D> vertices, IList<IndexTriangle> triangles, IList<IndexLine> lines) {
        this.Points = vertices;
        this.Triangles = triangles;
        this.Lines = lines;
    }

    /// <summary>
    /// Re-sorts verticsTouched after every insert so BinarySearch stays valid; returns true only on
    /// a vertex's first visit.
    /// </summary>
    protected bool MarkVertexVisited(int pt) {
        if (verticsTouched.BinarySearch(pt) >= 0) {
            return false;
        } else {
            verticsTouched.Add(pt);
            verticsTouched.Sort();
            return true;
        }
    }

    /// <summary>
    /// Orders the pair so edge (7, 3) and edge (3, 7) share one entry; returns true only on the
    /// edge's first visit.
    /// </summary>
    protected bool MarkEdgeVisited(int pt1, int pt2) {
        int first, second;
        if (pt1 < pt2) {
            first = pt1;
            second = pt2;
        } else {
            first = pt2;
            second = pt1;
        }


        if (usedPoints.ContainsKey(first)) {
            if (usedPoints[first].Contains(second)) {
                return false;
            } else {
                usedPoints[first].Add(second);
            }
        } else {
            List<int> list = new List<int>();
            list.Add(second);
            usedPoints.Add(first, list);
        }
        return true;
    }

    /// <summary>
    /// Computes if a point is inside a triangulated mesh. 
    /// In the case that the ray intersects the triangle through an edge (in which case two rays insted of one)
    /// or a vertex (in which case three rays instead of one) some logic has been set
    /// </summary>
    /// <returns>
    /// 0 if it's outside,
    /// 1 if it's inside
    /// -1 if the ray lies on a plane.
    /// </returns>
    public int CountCrossings(Segment3D ray, Point3D point, ExtensionDirection direction) {

        int retval = 0;
        usedPoints.Clear();
        verticsTouched.Clear();
        List<Point3D> intersections = new List<Point3D>();
        for (int ii = 0; ii < this.Triangles.Count; ii++) {
            IndexTriangle triangle = this.Triangles[ii];
            // The unit direction is used only for ComputeSign's axis test.
            Vector3D rayVector = Vector3D.Subtract(ray.P1, ray.P0);
            rayVector.Normalize();
            Point3D p;

            if (ComputeSign(point, rayVector, triangle, this.Triangles, this.Points)) {
                double u, v;
                bool hasIntersectionWithoutEdges = ray.IntersectWith(
               Points[triangle.V1],
               Points[triangle.V2],
               Points[triangle.V3],
               true, out p, out u, out v);
                if (hasIntersectionWithoutEdges) {
                    if (LoopInTriangle(u, v, triangle)) {
                        // Exactly repeated hit points are counted once, on top of the vertex and
                        // edge bookkeeping.
                        if (!intersections.Contains(p)) {
                            intersections.Add(p);
                            Plane trianglePlane = new Plane(Points[triangle.V1], Points[triangle.V2], Points[triangle.V3]);
                            Vector3D triangleVector = trianglePlane.AxisZ;
                            triangleVector.Normalize();
                            // This vector is not normalized, so the 1e-3 threshold on its dot
                            // product with the unit normal scales with the ray's length; a
                            // near-zero value means the ray grazes the triangle's plane and the
                            // result is -1.
                            double angle = Math.Abs(new Vector3D(ray.P0, ray.P1) * triangleVector);
                            if (angle < 1e-3) {
                                return -1;
                            }

                            // Avoid intersection for triangles coincident with profile.
                            if (Lines != null) {
                                foreach (IndexLine surfaceEdges in Lines) {
                                    Segment3D surfaceEdge = new Segment3D(Points[surfaceEdges.V1], Points[surfaceEdges.V2]);
                                    double t = surfaceEdge.ClosestPointTo(p);
                                    Point3D surfacePoint = surfaceEdge.PointAt(t);
                                    if (p.DistanceTo(surfacePoint) < 1e-6) {
                                        return -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Parity of distinct crossings: 3 hits give 1 (inside), 2 hits give 0.
        if (intersections.Count % 2 != 0) {
            retval = 1;
        }

        return retval;
    }

    /// <summary>
    /// Only rays parallel to a coordinate axis are filtered: for a ray along X, a triangle with all
    /// three vertices above the point in Z, or all above it in Y, is skipped. Returns true when the
    /// triangle must still be tested, so any other ray direction tests every triangle.
    /// </summary>
    private bool ComputeSign(Point3D point, Vector3D rayVector, IndexTriangle triangle, IList<IndexTriangle> triangles, IList<Point3D> vertices) {
        bool retval = false;

        if (Vector3D.AreParallel(rayVector, Vector3D.AxisX)) {
            retval = (((vertices[triangle.V1].Z > point.Z) && (vertices[triangle.V2].Z > point.Z) && (vertices[triangle.V3].Z > point.Z))
                    || ((vertices[triangle.V1].Y > point.Y) && (vertices[triangle.V2].Y > point.Y) && (vertices[triangle.V3].Y > point.Y)));
        } else if (Vector3D.AreParallel(rayVector, Vector3D.AxisY)) {
            retval = (((vertices[triangle.V1].Z > point.Z) && (vertices[triangle.V2].Z > point.Z) && (vertices[triangle.V3].Z > point.Z))
                    || ((vertices[triangle.V1].X > point.X) && (vertices[triangle.V2].X > point.X) && (vertices[triangle.V3].X > point.X)));
        } else if (Vector3D.AreParallel(rayVector, Vector3D.AxisZ)) {
            retval = (((vertices[triangle.V1].Y > point.Y) && (vertices[triangle.V2].Y > point.Y) && (vertices[triangle.V3].Y > point.Y))
                    || ((vertices[triangle.V1].X > point.X) && (vertices[triangle.V2].X > point.X) && (vertices[triangle.V3].X > point.X)));
        }

        if (retval) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Maps the hit to a vertex or edge within 1e-9: u = v = 0 is V1, u = 0 and v = 1 is V3, u = 1
    /// and v = 0 is V2, other u = 0 is edge V1-V3, other v = 0 is edge V1-V2, u + v = 1 is edge
    /// V2-V3. A feature already visited returns false, so a ray through an edge shared by two
    /// triangles counts once; interior hits return true.
    /// </summary>
    private bool LoopInTriangle(double u, double v, IndexTriangle triangle) {
        if (Math.Abs(u) <= 1e-9) {
            if (Math.Abs(v) <= 1e-9) {
                if (!MarkVertexVisited(triangle.V1)) {
                    return false;
                }
            } else if (Math.Abs(v - 1) <= 1e-9) {
                if (!MarkVertexVisited(triangle.V3)) {
                    return false;
                }
            } else {
                if (!MarkEdgeVisited(triangle.V1, triangle.V3)) {
                    return false;
                }
            }
        } else if (Math.Abs(u - 1) <= 1e-9) {
            if (Math.Abs(v) <= 1e-9) {
                if (!MarkVertexVisited(triangle.V2)) {
                    return false;
                }
            }
        } else {
            if (Math.Abs(v) <= 1e-9) {
                if (!MarkEdgeVisited(triangle.V1, triangle.V2)) {
                    return false;
                }
            } else if (Math.Abs((v + u) - 1) <= 1e-9) {
                if (!MarkEdgeVisited(triangle.V2, triangle.V3)) {
                    return false;
                }
            }
        }
        return true;
    }
}
