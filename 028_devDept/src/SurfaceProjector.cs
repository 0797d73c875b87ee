/*
 * Estimates the UV extent of a trimming boundary on a surface by projecting a few control points
 * of its curves onto the surface's UV mesh. The constructor meshes the surface once, and every
 * projection scans that shared mesh. project first looks for the nearest triangle that contains
 * the point's planar projection, then falls back to the mesh edges. It returns the mesh point
 * together with its interpolated U and V. ComputeBoundingSize gathers these UV points into a
 * bounding rectangle. If any point fails to project, it returns the size of the full surface
 * domain instead.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Serialization;
using System.Collections.Generic;

internal sealed class SurfaceProjector
{

    // Data from the UV mesh of the surface
    private Point3D[] vertices = null;
    private IndexTriangle[] triangles = null;
    private IndexLine[][] connectedEdges = null;

    private Surface surface = null;


    public SurfaceProjector(Surface surface)
    {
        this.surface = surface;
        // project later casts every vertex to PointUv, so the vertices produced here are expected
        // to carry U and V values.
        surface.MeshUvs(out vertices, out triangles, out connectedEdges);
    }

    /// <summary>
    /// With one curve, the method samples its second and last control points; with several curves,
    /// it samples the first control point of each. Only these control points are projected, not
    /// points along the curves, so the result is a rectangle around those samples only.
    /// </summary>
    public Size2D ComputeBoundingSize(ICurve[] curves)
    {

        int numOfCurves = curves.Length;

        List<Point2D> boundaryPts = new List<Point2D>();

        WriteFileParams wpar = new WriteFileParams(
            null, null, null, null, null, null,
            contentType.GeometryAndTessellation,
            serializationType.Compact,
            linearUnitsType.Meters,
            false, null, null);

        // If input curve is just one,
        // use its second and its last control point

        if (numOfCurves == 1)
        {

            // Index 1 below requires the curve to have at least two control points.
            Curve nurb1 = curves[0].GetNurbsForm();

            Point3D pt = nurb1.Pw[1].Euclid;
            PointUv puv = project(pt, wpar);
            if (puv != null)
                boundaryPts.Add(new Point2D((puv as PointU).U, puv.V));
            else
            {
                // One failed projection ends the search, and the whole U and V domain lengths are
                // returned rather than a partial rectangle.
                mirrorAcrossSeam(pt, nurb1);
                return new Size2D(surface.DomainU.Length, surface.DomainV.Length);
            }

            Point3D pt1 = nurb1.Pw[nurb1.Pw.Length - 1].Euclid;
            puv = project(pt1, wpar);
            if (puv != null)
                boundaryPts.Add(new Point2D((puv as PointU).U, puv.V));
            else
            {
                mirrorAcrossSeam(pt1, nurb1);
                return new Size2D(surface.DomainU.Length, surface.DomainV.Length);
            }

        }
        else
        { // If boundary has more than 1 curves


            for (int i = 0; i < numOfCurves; ++i)
            {

                Curve nurb1 = curves[i].GetNurbsForm();

                Point3D pt = nurb1.Pw[0].Euclid;
                PointUv pUv = project(pt, wpar);
                if (pUv != null)
                {
                    boundaryPts.Add(new Point2D((pUv as PointU).U, pUv.V));
                }
                else
                {
                    mirrorAcrossSeam(pt, nurb1);
                    return new Size2D(surface.DomainU.Length, surface.DomainV.Length);
                }
            }

        }

        //
        // Create boundary rectangle from found boundary points
        //
        Point2D min, max;
        Utility.ComputeBoundingRect(boundaryPts, out min, out max);

        // With a single curve only two points feed the rectangle; for example, UV (0.2,0.1) and
        // (0.5,0.4) give min (0.2,0.1) and max (0.5,0.4).
        return new Size2D(min, max);
    }

    /// <summary>
    /// Each triangle's vertices and the query point are flattened onto the triangle's plane, and
    /// calc tests whether the point lies inside. Every hit becomes a candidate carrying a point on
    /// that plane and UV values interpolated with the same weights. The candidate nearest the query
    /// point wins.
    /// </summary>
    private PointUv project(Point3D pt, WriteFileParams wpar)
    {
        // Keyed by squared distance, so Values[0] is the closest candidate; a candidate with
        // exactly the same distance replaces the earlier one.
        SortedList<double, PointUv> sortedByDistance = new SortedList<double, PointUv>();

        double t;

        for (int iC = 0; iC < triangles.Length; ++iC)
        {

            PointUv vertex1 = (PointUv)vertices[triangles[iC].V1];
            PointUv vertex2 = (PointUv)vertices[triangles[iC].V2];
            PointUv vertex3 = (PointUv)vertices[triangles[iC].V3];

            Plane plane = new Plane(vertex1, vertex2, vertex3);

            // find distance square and parameters u and v of mesh on plane

            Point2D mV1 = plane.Project(vertex1);
            Point2D mV2 = plane.Project(vertex2);
            Point2D mV3 = plane.Project(vertex3);
            Point2D pt2d = plane.Project(pt);

            double u, v;


            // Because of calc's small tolerance, a point on or just past a shared edge can match
            // both neighbouring triangles.
            bool found = calc(pt2d.X, pt2d.Y, mV1.X, mV1.Y, mV2.X, mV2.Y, mV3.X, mV3.Y, out u, out v);

            if (found)
            {

                Vector2D vProj1 = new Vector2D(mV1, mV3);
                Vector2D vProj2 = new Vector2D(mV1, mV2);




                Point3D projpt = plane.PointAt((u * vProj1.X + v * vProj2.X), (u * vProj1.Y + v * vProj2.Y));

                double dist = Point3D.DistanceSquared(projpt, pt);

                // Translate UV into surface coordinates


                Vector2D vecUV1 = new Vector2D(new Point2D(((PointU) vertex1).U, vertex1.V), new Point2D(((PointU)vertex3).U, vertex3.V));
                Vector2D vecUV2 = new Vector2D(new Point2D(((PointU)vertex1).U, vertex1.V), new Point2D(((PointU)vertex2).U, vertex2.V));

                // U = U1 + u*(U3-U1) + v*(U2-U1), and V likewise, mirroring the weights of the
                // edges toward vertex 3 and vertex 2.
                double uVal = ((PointU)vertex1).U + u * vecUV1.X + v * vecUV2.X;
                double vVal = vertex1.V + u * vecUV1.Y + v * vecUV2.Y;

                sortedByDistance[dist] = new PointUv(projpt.X, projpt.Y, projpt.Z, uVal, vVal);
            }

        }

        PointUv puv = null;


        // Triangle hits win outright; edges are searched only when no triangle contained the
        // point.
        if (sortedByDistance.Count > 0)
        {
            puv = (sortedByDistance.Values)[0];
            return puv;
        }

        // Nothing found, Let's check the edges too

        foreach (IndexLine[] lineArr in connectedEdges)
        {

            foreach (IndexLine il in lineArr)
            {
                PointUv p1 = (PointUv)vertices[il.V1];
                PointUv p2 = (PointUv)vertices[il.V2];

                Segment3D seg = new Segment3D(p1, p2);

                t = seg.Project(pt);

                // Only parameters between the two end vertices are kept.
                if (t >= 0 && t <= 1)
                {

                    double dist = Point3D.DistanceSquared(seg.PointAt(t), pt);


                    Vector3D vProj = new Vector3D(p1, p2);

                    Point3D projpt = p1 + vProj * t;

                    Vector2D vecUV = new Vector2D(new Point2D(((PointU)p1).U, p1.V), new Point2D(((PointU)p2).U, p2.V));

                    // UV is interpolated linearly along the edge; for example, t = 0.25 between U
                    // 0.2 and U 0.6 gives U 0.3.
                    double uVal = ((PointU)p1).U + vecUV.X * t;
                    double vVal = p1.V + vecUV.Y * t;

                    sortedByDistance[dist] = new PointUv(projpt.X, projpt.Y, projpt.Z, uVal, vVal);

                }
            }
        }

        if (sortedByDistance.Count > 0)
        {
            puv = (sortedByDistance.Values)[0];
            return puv;
        }


        // Null means neither a triangle nor an edge matched, which ComputeBoundingSize treats as a
        // failed projection.
        return puv;
    }














    /// <summary>
    /// Computes the barycentric weights of (X,Y) in the triangle from its dot products: a along the
    /// edge from vertex 1 to vertex 3, b along the edge from vertex 1 to vertex 2. For example,
    /// with vertices (0,0), (1,0) and (0,1) and the point (0.25,0.5): dot00 = 1, dot11 = 1, dot01 =
    /// 0, dot02 = 0.5 and dot12 = 0.25, giving a = 0.5 and b = 0.25. Since a + b = 0.75, the point
    /// is inside.
    /// </summary>
    private static bool calc(double X, double Y, double X1, double Y1,
                      double X2, double Y2, double X3, double Y3,
                      out double a, out double b)
    {
        double[] vc1 = { X3 - X1, Y3 - Y1 };
        double[] vc2 = { X2 - X1, Y2 - Y1 };
        double[] vp = { X - X1, Y - Y1 };
        double dot00, dot01, dot02, dot11, dot12, invDenom;

        // Compute dot products
        dot00 = vc1[0] * vc1[0] + vc1[1] * vc1[1];
        dot11 = vc2[0] * vc2[0] + vc2[1] * vc2[1];
        dot01 = vc1[0] * vc2[0] + vc1[1] * vc2[1];
        dot02 = vc1[0] * vp[0] + vc1[1] * vp[1];
        dot12 = vc2[0] * vp[0] + vc2[1] * vp[1];

        // Compute barycentric coordinates
        invDenom = 1d / (dot00 * dot11 - dot01 * dot01);
        a = (dot11 * dot02 - dot01 * dot12) * invDenom;
        b = (dot00 * dot12 - dot01 * dot02) * invDenom;

        // Check if point is in triangle
        return (a > -0.001) && (b > -0.001) && (a + b < 1.001);
    }


    private void mirrorAcrossSeam(Point3D pt, Curve nurb1) { }

}
