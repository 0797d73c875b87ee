using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Runtime.CompilerServices;

internal sealed class SurfaceBoundsCalculator
{
    devDept.Geometry.Point3D[] vertices;
    devDept.Geometry.IndexTriangle[] triangles;
    devDept.Geometry.IndexLine[][] boundaryLoops;
    devDept.Eyeshot.Entities.Surface surface;

    public SurfaceBoundsCalculator(devDept.Eyeshot.Entities.Surface source)
    {
        surface = source;
        surface.GetTessellation(out vertices, out triangles, out boundaryLoops);
    }

    /// <summary>
    /// Estimates the (u, v) extent spanned by the curves on this surface. If any projection fails,
    /// it falls back to the full U and V domain lengths.
    /// </summary>
    public devDept.Geometry.Size2D ComputeUvSize(devDept.Eyeshot.Entities.ICurve[] curves)
    {
        devDept.Geometry.PointUv uv;
        devDept.Eyeshot.Entities.Curve curve;
        devDept.Geometry.Interval domain;
        System.Collections.Generic.List<devDept.Geometry.Point2D> uvPoints;
        int index;
        devDept.Geometry.PointUv curveUv;
        int count = curves.Length;
        uvPoints = new System.Collections.Generic.List<devDept.Geometry.Point2D>();
        devDept.Geometry.Point3D startPoint;
        devDept.Eyeshot.Entities.Curve nurbs;
        devDept.Geometry.Point3D firstPoint;
        // A single curve is measured by its second and second-to-last control points. Several
        // curves are measured by the first control point of each.
        if (count == 1)
        {
            curve = curves[0].GetNurbsForm();
            startPoint = curve.acdr[1].Euclid;
            uv = this.ProjectToUv(startPoint);
            if (uv != null)
                uvPoints.Add(new devDept.Geometry.Point2D(uv.U, uv.V));
            else
            {
                this.OnProjectionFailed(startPoint, curve);
                domain = this.surface.DomainU;
                double lengthU = domain.Length;
                domain = this.surface.DomainV;
                return new devDept.Geometry.Size2D(lengthU, domain.Length);
            }
            var endPoint = curve.acdr[curve.LastControlIndex() - 1].Euclid;
            uv = this.ProjectToUv(endPoint);
            if (uv != null)
                uvPoints.Add(new devDept.Geometry.Point2D(uv.U, uv.V));
            else
            {
                this.OnProjectionFailed(endPoint, curve);
                domain = this.surface.DomainU;
                double lengthU = domain.Length;
                domain = this.surface.DomainV;
                return new devDept.Geometry.Size2D(lengthU, domain.Length);
            }
        }
        else
        {
            for (index = 0; index < count; index++)
            {
                nurbs = curves[index].GetNurbsForm();
                firstPoint = nurbs.acdr[0].Euclid;
                curveUv = this.ProjectToUv(firstPoint);
                if (curveUv != null)
                    uvPoints.Add(new devDept.Geometry.Point2D(curveUv.U, curveUv.V));
                else
                {
                    this.OnProjectionFailed(firstPoint, nurbs);
                    domain = this.surface.DomainU;
                    double lengthU = domain.Length;
                    domain = this.surface.DomainV;
                    return new devDept.Geometry.Size2D(lengthU, domain.Length);
                }
            }
        }
        devDept.Geometry.Point2D min, max;
        // The size is the bounding rectangle of the collected (u, v) points.
        devDept.Geometry.Utility.ComputeBoundingRect(uvPoints, out min, out max);
        return new devDept.Geometry.Size2D(min, max);
    }

    /// <summary>
    /// Returns the surface point and interpolated (u, v) of the tessellation point nearest to the
    /// given point, or null. Tessellation vertices must be PointUv instances, or the casts throw.
    /// </summary>
    private devDept.Geometry.PointUv ProjectToUv(devDept.Geometry.Point3D point)
    {
        devDept.Geometry.PointUv uv0, start;
        System.Collections.Generic.SortedList<double, PointUv> candidates = new System.Collections.Generic.SortedList<double, PointUv>();
        double param;
        devDept.Geometry.Plane plane;
        devDept.Geometry.PointUv result, uv1;
        devDept.Geometry.PointUv uv2;
        devDept.Geometry.Point2D p0;
        devDept.Geometry.Point3D candidate;
        devDept.Geometry.PointUv end;
        devDept.Geometry.Point2D p1, p2;
        double alpha, beta;
        devDept.Geometry.Point2D projected;
        devDept.Geometry.Point3D edgePoint;
        devDept.Geometry.Vector2D dir02, dir01, uvDir02, uvDir01;
        devDept.Geometry.Segment3D segment;
        devDept.Geometry.Vector2D uvEdge;
        // Each triangle is flattened onto its own plane. The barycentric weights found there are
        // reused to interpolate both the 3D point and (u, v).
        foreach (var triangle in this.triangles)
        {
            uv0 = (devDept.Geometry.PointUv)this.vertices[triangle.V1];
            uv1 = (devDept.Geometry.PointUv)this.vertices[triangle.V2];
            uv2 = (devDept.Geometry.PointUv)this.vertices[triangle.V3];
            plane = new devDept.Geometry.Plane(uv0, uv1, uv2);
            p0 = plane.Project(uv0);
            p1 = plane.Project(uv1);
            p2 = plane.Project(uv2);
            projected = plane.Project(point);
            if (IsInsideTriangle(projected.X, projected.Y, p0.X, p0.Y, p1.X, p1.Y, p2.X, p2.Y, out alpha, out beta))
            {
                dir02 = new devDept.Geometry.Vector2D(p0, p2);
                dir01 = new devDept.Geometry.Vector2D(p0, p1);
                // alpha weights the edge toward the third vertex and beta the edge toward the
                // second, matching the order of IsInsideTriangle's out values.
                candidate = plane.PointAt(alpha * dir02.X + beta * dir01.X, alpha * dir02.Y + beta * dir01.Y);
                var distance = devDept.Geometry.Point3D.DistanceSquared(candidate, point);
                uvDir02 = new devDept.Geometry.Vector2D(new Point2D(uv0.U, uv0.V), new Point2D(uv2.U, uv2.V));
                uvDir01 = new devDept.Geometry.Vector2D(new Point2D(uv0.U, uv0.V), new Point2D(uv1.U, uv1.V));
                var u = uv0.U + alpha * uvDir02.X + beta * uvDir01.X;
                var v = uv0.V + alpha * uvDir02.Y + beta * uvDir01.Y;
                // Candidates are keyed by squared distance. An equal distance overwrites the
                // earlier entry, and Values[0] is always the closest.
                candidates[distance] = new devDept.Geometry.PointUv(candidate.X, candidate.Y, candidate.Z, u, v);
            }
        }
        {
            result = null;
            if (candidates.Count > 0)
            {
                result = candidates.Values[0];
                return result;
            }
            // Boundary edges are tried only when no triangle contains the projection, for points
            // that fall just outside the mesh.
            foreach (var loop in boundaryLoops)
            {
                foreach (var edge in loop)
                {
                    start = (devDept.Geometry.PointUv)this.vertices[edge.V1];
                    end = (devDept.Geometry.PointUv)this.vertices[edge.V2];
                    segment = new devDept.Geometry.Segment3D(start, end);
                    param = segment.Project(point);
                    // Only projections inside the segment (param 0..1) count. Edge endpoints are
                    // reached solely through this range.
                    if (param >= 0 && param <= 1)
                    {
                        var edgeDistance = devDept.Geometry.Point3D.DistanceSquared(segment.PointAt(param), point);
                        devDept.Geometry.Vector3D edgeVector = new devDept.Geometry.Vector3D(start, end);
                        edgePoint = start + edgeVector * param;
                        uvEdge = new devDept.Geometry.Vector2D(new Point2D(start.U, start.V), new Point2D(end.U, end.V));
                        var edgeU = start.U + uvEdge.X * param;
                        var edgeV = start.V + uvEdge.Y * param;
                        candidates[edgeDistance] = new devDept.Geometry.PointUv(edgePoint.X, edgePoint.Y, edgePoint.Z, edgeU, edgeV);
                    }
                }
            }
            if (candidates.Count > 0)
            {
                result = candidates.Values[0];
                return result;
            }
            // When neither triangles nor edges yield a candidate, the result is null, and the
            // caller treats null as a failed projection.
            return result;
        }
    }

    /// <summary>
    /// Solves ap = alpha * ac + beta * ab by the normal equations. For example, a(0,0), b(1,0),
    /// c(0,1) and p(0.25,0.5) give alpha 0.5 and beta 0.25, which is inside because the sum is
    /// 0.75.
    /// </summary>
    private static bool IsInsideTriangle(double px, double py, double ax, double ay, double bx, double by, double cx, double cy, out double alpha, out double beta)
    {
        double[] ac = { cx - ax, cy - ay }, ab = { bx - ax, by - ay }, ap = { px - ax, py - ay };
        double dotAcAb;
        double dotAcAc = ac[0] * ac[0] + ac[1] * ac[1], dotAbAb = ab[0] * ab[0] + ab[1] * ab[1];
        dotAcAb = ac[0] * ab[0] + ac[1] * ab[1];
        double dotAcAp = ac[0] * ap[0] + ac[1] * ap[1], dotAbAp = ab[0] * ap[0] + ab[1] * ap[1];
        double inverse;
        double determinant = dotAcAc * dotAbAb - dotAcAb * dotAcAb; //determinant
        inverse = 1 / determinant;
        alpha = (dotAbAb * dotAcAp - dotAcAb * dotAbAp) * inverse;
        beta = (dotAcAc * dotAbAp - dotAcAb * dotAcAp) * inverse;
        // ZeroTolerance lets points on or slightly beyond an edge count as inside, so shared edges
        // are not missed between neighbouring triangles.
        return alpha > -devDept.Geometry.Utility.ZeroTolerance && beta > -devDept.Geometry.Utility.ZeroTolerance && alpha + beta < 1 + devDept.Geometry.Utility.ZeroTolerance;
    }

    private void OnProjectionFailed(devDept.Geometry.Point3D point, Curve curve)
    {
    }
}
