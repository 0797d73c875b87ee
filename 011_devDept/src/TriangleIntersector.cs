/*
 * Tests whether two triangles in 3D overlap, returning 1 or 0. An out flag is raised when the
 * contact found lies within tolerance of a plane. Each triangle's vertices are measured against
 * the other triangle's plane, and if one triangle is wholly on one side the answer is 0 at once.
 * Otherwise the vertices are reordered so that one vertex sits alone on its side, and two
 * orientation checks in CheckMinMax decide. When all distances are zero, both triangles are
 * projected to 2D and compared with the planar tests built on Orient2D.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class TriangleIntersector
{
    public TriangleIntersector()
    {
    }

    /// <summary>
    /// Every distance comparison in the 3D path uses this band, and values inside it count as zero.
    /// </summary>
    private static double tolerance = devDept.Geometry.Utility.alsn;

    /// <summary>
    /// Each triangle is given as three 3-element coordinate arrays. coplanar starts false and is
    /// set by every in-tolerance contact met along the way. It stays set even when a later check
    /// returns 0.
    /// </summary>
    internal static int TestTriangleOverlap(double[] p1, double[] q1, double[] r1, double[] p2, double[] q2, double[] r2, out bool coplanar)
    {
        coplanar = false;
        double distP2, distQ2, distR2;
        TriangleScratch scratch;
        // The scratch buffers are allocated once per call and reused by each helper, which
        // overwrites them.
        scratch.VectorA = new double[3];
        scratch.VectorB = new double[3];
        scratch.Normal = new double[3];

        double distR1, distQ1, distP1;
        double[] normal2 = new double[3];

        // The second triangle's plane normal is (p2 - r2) x (q2 - r2), normalized so that the dot
        // products below are distances in length units comparable to tolerance.
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, p2, r2);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorB, q2, r2);
        devDept.Geometry.UtilityMacros.CROSS(ref normal2, scratch.VectorA, scratch.VectorB);
        devDept.Geometry.UtilityMacros.NORMALIZE(ref normal2);

        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, p1, r2);
        distP1 = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, normal2);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, q1, r2);
        distQ1 = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, normal2);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, r1, r2);
        distR1 = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, normal2);

        // Snapping near-zero distances to exactly zero lets the sign tests below treat those
        // vertices as lying on the plane.
        if (System.Math.Abs(distP1) <= tolerance)
        {
            distP1 = 0d;
        }

        if (System.Math.Abs(distQ1) <= tolerance)
        {
            distQ1 = 0d;
        }

        if (System.Math.Abs(distR1) <= tolerance)
        {
            distR1 = 0d;
        }

        // Rejection needs all three distances strictly of one sign. Distances 2, 3 and 0 give
        // products 6 and 0, so that triangle is not rejected.
        if (distP1 * distQ1 > 0d && distP1 * distR1 > 0d)
        {
            return 0;
        }

        // A vertex on the plane while the product of the other two is at least -tolerance means
        // the triangle only touches the plane there, and the flag records it.
        if (System.Math.Abs(distP1) <= tolerance && distQ1 * distR1 >= -tolerance)
        {
            coplanar = true;
        }
        else if (System.Math.Abs(distQ1) <= tolerance && distP1 * distR1 >= -tolerance)
        {
            coplanar = true;
        }
        else if (System.Math.Abs(distR1) <= tolerance && distP1 * distQ1 >= -tolerance)
        {
            coplanar = true;
        }

        // The same test is repeated with roles swapped, measuring the second triangle against the
        // first triangle's plane. That normal stays in scratch.Normal for the coplanar path until
        // CheckMinMax overwrites it.
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, q1, p1);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorB, r1, p1);
        devDept.Geometry.UtilityMacros.CROSS(ref scratch.Normal, scratch.VectorA, scratch.VectorB);
        devDept.Geometry.UtilityMacros.NORMALIZE(ref scratch.Normal);

        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, p2, r1);
        distP2 = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, scratch.Normal);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, q2, r1);
        distQ2 = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, scratch.Normal);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, r2, r1);
        distR2 = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, scratch.Normal);

        if (System.Math.Abs(distP2) <= tolerance)
        {
            distP2 = 0d;
        }

        if (System.Math.Abs(distQ2) <= tolerance)
        {
            distQ2 = 0d;
        }

        if (System.Math.Abs(distR2) <= tolerance)
        {
            distR2 = 0d;
        }

        if (distP2 * distQ2 > 0d && distP2 * distR2 > 0d)
        {
            return 0;
        }

        if (System.Math.Abs(distP2) <= tolerance && distQ2 * distR2 >= -tolerance)
        {
            coplanar = true;
        }
        else if (System.Math.Abs(distQ2) <= tolerance && distP2 * distR2 >= -tolerance)
        {
            coplanar = true;
        }
        else if (System.Math.Abs(distR2) <= tolerance && distP2 * distQ2 >= -tolerance)
        {
            coplanar = true;
        }

        // The first triangle is rotated, keeping its cyclic order, so that the vertex alone on its
        // side of the second plane comes first. The second triangle's last two vertices and their
        // distances are swapped whenever that lone vertex is on the negative side, or, if it lies
        // on the plane, when the other two are positive. For example, distances 1, 2 and -1 put r1
        // first and swap q2 with r2.
        if (distP1 > 0d)
        {
            if (distQ1 > 0d)
            {
                return ClassifySecondTriangle(r1, p1, q1, p2, r2, q2, distP2, distR2, distQ2, ref coplanar, ref scratch);
            }
            else if (distR1 > 0d)
            {
                return ClassifySecondTriangle(q1, r1, p1, p2, r2, q2, distP2, distR2, distQ2, ref coplanar, ref scratch);
            }
            else
            {
                return ClassifySecondTriangle(p1, q1, r1, p2, q2, r2, distP2, distQ2, distR2, ref coplanar, ref scratch);
            }
        }
        else if (distP1 < 0d)
        {
            if (distQ1 < 0d)
            {
                return ClassifySecondTriangle(r1, p1, q1, p2, q2, r2, distP2, distQ2, distR2, ref coplanar, ref scratch);
            }
            else if (distR1 < 0d)
            {
                return ClassifySecondTriangle(q1, r1, p1, p2, q2, r2, distP2, distQ2, distR2, ref coplanar, ref scratch);
            }
            else
            {
                return ClassifySecondTriangle(p1, q1, r1, p2, r2, q2, distP2, distR2, distQ2, ref coplanar, ref scratch);
            }
        }
        else
        {
            if (distQ1 < 0d)
            {
                if (distR1 >= 0d)
                {
                    return ClassifySecondTriangle(q1, r1, p1, p2, r2, q2, distP2, distR2, distQ2, ref coplanar, ref scratch);
                }
                else
                {
                    return ClassifySecondTriangle(p1, q1, r1, p2, q2, r2, distP2, distQ2, distR2, ref coplanar, ref scratch);
                }
            }
            else if (distQ1 > 0d)
            {
                if (distR1 > 0d)
                {
                    return ClassifySecondTriangle(p1, q1, r1, p2, r2, q2, distP2, distR2, distQ2, ref coplanar, ref scratch);
                }
                else
                {
                    return ClassifySecondTriangle(q1, r1, p1, p2, q2, r2, distP2, distQ2, distR2, ref coplanar, ref scratch);
                }
            }
            else
            {
                if (distR1 > 0d)
                {
                    return ClassifySecondTriangle(r1, p1, q1, p2, q2, r2, distP2, distQ2, distR2, ref coplanar, ref scratch);
                }
                else if (distR1 < 0d)
                {
                    return ClassifySecondTriangle(r1, p1, q1, p2, r2, q2, distP2, distR2, distQ2, ref coplanar, ref scratch);
                }
                else
                {
                    // All three distances are zero, so both triangles share a plane, and the 2D
                    // test runs with the first triangle's normal.
                    coplanar = true;
                    return TestCoplanarTriangles(p1, q1, r1, p2, q2, r2, scratch.Normal);
                }
            }
        }
    }

    /// <summary>
    /// Holds three 3-element buffers passed by reference between the overlap helpers. Normal
    /// carries the first triangle's normal from TestTriangleOverlap into ClassifySecondTriangle.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct TriangleScratch
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double[] Normal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double[] VectorA;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double[] VectorB;
    }

    /// <summary>
    /// Drops the coordinate along the normal's largest component and tests the 2D projections. A
    /// tie between X and Y favors dropping X, and if Z ties for the largest, Z is dropped. For
    /// example, a normal of (0, 0, 1) keeps x and y.
    /// </summary>
    private static int TestCoplanarTriangles(double[] fro, double[] frm, double[] fri, double[] sto, double[] stm, double[] sti, double[] normal)
    {
        double[] bottom = new double[2], mid = new double[2], top = new double[2];
        double[] ot = new double[2], om = new double[2], oi = new double[2];
        double absX = normal[0] < 0 ? -normal[0] : normal[0];
        double absY = normal[1] < 0 ? -normal[1] : normal[1];
        double absZ = normal[2] < 0 ? -normal[2] : normal[2];

        // The X and Y branches also exchange the first two vertices of each triangle.
        // TestPlanarTriangles reorders each triangle to counterclockwise in any case.
        if (absX > absZ && absX >= absY)
        {
            bottom[0] = frm[2];
            bottom[1] = frm[1];
            mid[0] = fro[2];
            mid[1] = fro[1];
            top[0] = fri[2];
            top[1] = fri[1];
            ot[0] = stm[2];
            ot[1] = stm[1];
            om[0] = sto[2];
            om[1] = sto[1];
            oi[0] = sti[2];
            oi[1] = sti[1];
        }
        else if (absY > absZ && absY >= absX)
        {
            bottom[0] = frm[0];
            bottom[1] = frm[2];
            mid[0] = fro[0];
            mid[1] = fro[2];
            top[0] = fri[0];
            top[1] = fri[2];
            ot[0] = stm[0];
            ot[1] = stm[2];
            om[0] = sto[0];
            om[1] = sto[2];
            oi[0] = sti[0];
            oi[1] = sti[2];
        }
        else
        {
            bottom[0] = fro[0];
            bottom[1] = fro[1];
            mid[0] = frm[0];
            mid[1] = frm[1];
            top[0] = fri[0];
            top[1] = fri[1];
            ot[0] = sto[0];
            ot[1] = sto[1];
            om[0] = stm[0];
            om[1] = stm[1];
            oi[0] = sti[0];
            oi[1] = sti[1];
        }

        return TestPlanarTriangles(bottom, mid, top, ot, om, oi);
    }

    /// <summary>
    /// Returns twice the signed area of origin, first, second: positive when that order turns
    /// counterclockwise and zero when the points are collinear. For example, first (1,0), second
    /// (0,1) and origin (0,0) give 1.
    /// </summary>
    private static double Orient2D(double[] first, double[] second, double[] origin)
    {
        return (first[0] - origin[0]) * (second[1] - origin[1]) - (first[1] - origin[1]) * (second[0] - origin[0]);
    }

    /// <summary>
    /// Called when p0 lies outside both edges of the counterclockwise r triangle that meet at r2.
    /// The nested orientation checks then return 1 for overlap and 0 otherwise.
    /// </summary>
    private static int TestVertexRegion(double[] p0, double[] p1, double[] p2, double[] r0, double[] r1, double[] r2)
    {
        if (Orient2D(r2, r0, p1) >= 0d)
        {
            if (Orient2D(r2, r1, p1) <= 0d)
            {
                if (Orient2D(p0, r0, p1) > 0d)
                {
                    if (Orient2D(p0, r1, p1) <= 0d)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (Orient2D(p0, r0, p2) >= 0d)
                {
                    if (Orient2D(p1, p2, r0) >= 0d)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else if (Orient2D(p0, r1, p1) <= 0d)
            {
                if (Orient2D(r2, r1, p2) <= 0d)
                {
                    if (Orient2D(p1, p2, r1) >= 0d)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        else if (Orient2D(r2, r0, p2) >= 0d)
        {
            if (Orient2D(p1, p2, r2) >= 0d)
            {
                if (Orient2D(p0, r0, p2) >= 0d)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else if (Orient2D(p1, p2, r1) >= 0d)
            {
                if (Orient2D(r2, p2, r1) >= 0d)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Called when p0 lies outside only the edge from r2 to r0. The checks compare p's edges
    /// against that edge and its endpoints and return 1 for overlap.
    /// </summary>
    private static int TestEdgeRegion(double[] p0, double[] p1, double[] p2, double[] r0, double[] r1, double[] r2)
    {
        if (Orient2D(r2, r0, p1) >= 0d)
        {
            if (Orient2D(p0, r0, p1) >= 0d)
            {
                if (Orient2D(p0, p1, r2) >= 0d)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else if (Orient2D(p1, p2, r0) >= 0d)
            {
                if (Orient2D(p2, p0, r0) >= 0d)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        else if (Orient2D(r2, r0, p2) >= 0d)
        {
            if (Orient2D(p0, r0, p2) >= 0d)
            {
                if (Orient2D(p0, p2, r2) >= 0d)
                {
                    return 1;
                }
                else if (Orient2D(p1, p2, r2) >= 0d)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Locates p0 against the three edge lines of r, with both triangles counterclockwise, and
    /// returns 1 at once if p0 is inside all three. Otherwise r is rotated so that the edge region
    /// p0 falls in is always r2 to r0, or its vertex region is always r2, and the matching helper
    /// decides. The last branch, outside r0 to r1 and r1 to r2, is treated as the region at r1.
    /// </summary>
    private static int TestCounterClockwise(double[] p0, double[] p1, double[] p2, double[] r0, double[] r1, double[] r2)
    {
        if (Orient2D(r0, r1, p0) >= 0d)
        {
            if (Orient2D(r1, r2, p0) >= 0d)
            {
                if (Orient2D(r2, r0, p0) >= 0d)
                {
                    return 1;
                }
                else
                {
                    return TestEdgeRegion(p0, p1, p2, r0, r1, r2);
                }
            }
            else if (Orient2D(r2, r0, p0) >= 0d)
            {
                return TestEdgeRegion(p0, p1, p2, r2, r0, r1);
            }
            else
            {
                return TestVertexRegion(p0, p1, p2, r0, r1, r2);
            }
        }
        else if (Orient2D(r1, r2, p0) >= 0d)
        {
            if (Orient2D(r2, r0, p0) >= 0d)
            {
                return TestEdgeRegion(p0, p1, p2, r1, r2, r0);
            }
            else
            {
                return TestVertexRegion(p0, p1, p2, r1, r2, r0);
            }
        }
        else
        {
            return TestVertexRegion(p0, p1, p2, r2, r0, r1);
        }
    }

    /// <summary>
    /// Makes both triangles counterclockwise by swapping the second and third vertices of any
    /// triangle whose Orient2D value is negative, then runs the counterclockwise test. A zero-area
    /// triangle counts as counterclockwise.
    /// </summary>
    internal static int TestPlanarTriangles(double[] p0, double[] p1, double[] p2, double[] r0, double[] r1, double[] r2)
    {
        if (Orient2D(p0, p1, p2) < 0d)
        {
            if (Orient2D(r0, r1, r2) < 0d)
            {
                return TestCounterClockwise(p0, p2, p1, r0, r2, r1);
            }
            else
            {
                return TestCounterClockwise(p0, p2, p1, r0, r1, r2);
            }
        }
        else if (Orient2D(r0, r1, r2) < 0d)
        {
            return TestCounterClockwise(p0, p1, p2, r0, r2, r1);
        }
        else
        {
            return TestCounterClockwise(p0, p1, p2, r0, r1, r2);
        }
    }

    /// <summary>
    /// Mirrors the reordering in TestTriangleOverlap, this time for the second triangle against the
    /// first triangle's plane. The lone vertex comes first, and q1 and r1 are swapped instead of q2
    /// and r2. A second triangle lying wholly in the plane falls back to the 2D test.
    /// </summary>
    private static int ClassifySecondTriangle(double[] p1, double[] q1, double[] r1, double[] p2, double[] q2, double[] r2, double distP2, double distQ2, double distR2, ref bool coplanar, ref TriangleScratch scratch)
    {
        if (distP2 > 0d)
        {
            if (distQ2 > 0d)
            {
                return CheckMinMax(p1, r1, q1, r2, p2, q2, ref coplanar, ref scratch);
            }
            else if (distR2 > 0d)
            {
                return CheckMinMax(p1, r1, q1, q2, r2, p2, ref coplanar, ref scratch);
            }
            else
            {
                return CheckMinMax(p1, q1, r1, p2, q2, r2, ref coplanar, ref scratch);
            }
        }
        else if (distP2 < 0d)
        {
            if (distQ2 < 0d)
            {
                return CheckMinMax(p1, q1, r1, r2, p2, q2, ref coplanar, ref scratch);
            }
            else if (distR2 < 0d)
            {
                return CheckMinMax(p1, q1, r1, q2, r2, p2, ref coplanar, ref scratch);
            }
            else
            {
                return CheckMinMax(p1, r1, q1, p2, q2, r2, ref coplanar, ref scratch);
            }
        }
        else if (distQ2 < 0d)
        {
            if (distR2 >= 0d)
            {
                return CheckMinMax(p1, r1, q1, q2, r2, p2, ref coplanar, ref scratch);
            }
            else
            {
                return CheckMinMax(p1, q1, r1, p2, q2, r2, ref coplanar, ref scratch);
            }
        }
        else if (distQ2 > 0d)
        {
            if (distR2 > 0d)
            {
                return CheckMinMax(p1, r1, q1, p2, q2, r2, ref coplanar, ref scratch);
            }
            else
            {
                return CheckMinMax(p1, q1, r1, q2, r2, p2, ref coplanar, ref scratch);
            }
        }
        else
        {
            if (distR2 > 0d)
            {
                return CheckMinMax(p1, q1, r1, r2, p2, q2, ref coplanar, ref scratch);
            }
            else if (distR2 < 0d)
            {
                return CheckMinMax(p1, r1, q1, r2, p2, q2, ref coplanar, ref scratch);
            }
            else
            {
                coplanar = true;
                return TestCoplanarTriangles(p1, q1, r1, p2, q2, r2, scratch.Normal);
            }
        }
    }

    /// <summary>
    /// Runs two oriented-plane checks: q2 against the plane through q1, p2 and p1, then r2 against
    /// the plane through p1, p2 and r1. A distance above tolerance returns 0, and one within the
    /// band only sets coplanar.
    /// </summary>
    private static int CheckMinMax(double[] p1, double[] q1, double[] r1, double[] p2, double[] q2, double[] r2, ref bool coplanar, ref TriangleScratch scratch)
    {
        double firstSide;
        double secondSide;

        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, p2, q1);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorB, p1, q1);
        devDept.Geometry.UtilityMacros.CROSS(ref scratch.Normal, scratch.VectorA, scratch.VectorB);
        devDept.Geometry.UtilityMacros.NORMALIZE(ref scratch.Normal);

        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, q2, q1);
        firstSide = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, scratch.Normal);

        // Only a positive distance beyond tolerance rejects; a negative distance passes this
        // check.
        if (firstSide > tolerance)
        {
            return 0;
        }
        else if (firstSide >= -tolerance)
        {
            coplanar = true;
        }

        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, p2, p1);
        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorB, r1, p1);
        devDept.Geometry.UtilityMacros.CROSS(ref scratch.Normal, scratch.VectorA, scratch.VectorB);
        devDept.Geometry.UtilityMacros.NORMALIZE(ref scratch.Normal);

        devDept.Geometry.UtilityMacros.SUB(ref scratch.VectorA, r2, p1);
        secondSide = devDept.Geometry.UtilityMacros.DOT(scratch.VectorA, scratch.Normal);

        if (secondSide > tolerance)
        {
            return 0;
        }
        else if (secondSide >= -tolerance)
        {
            coplanar = true;
        }

        // Both checks passed, so the triangles are reported as overlapping.
        return 1;
    }
}
