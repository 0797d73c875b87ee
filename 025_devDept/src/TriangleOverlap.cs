/*
 * Decides whether two 3D triangles intersect and returns 1 or 0; bCoplanar is set in the coplanar
 * case and whenever a vertex or test value falls within eps of zero. TriangleTriangleIntersect
 * measures each triangle's vertices against the other triangle's plane and rejects when one
 * triangle lies strictly on one side. Otherwise it rotates both vertex lists so a lone vertex
 * leads, and CheckMinMax settles the case with two orientation tests. When every distance is zero,
 * CoplanarTest projects both triangles to 2D and the Orient2D-based tests decide overlap.
 */
using System;

using devDept.Geometry;

internal sealed class TriangleOverlap
{
   /// <summary>
   /// Tolerance for snapping plane distances to zero and for the touching band in CheckMinMax.
   /// </summary>
   private static double eps = Utility.aoad;

   internal static int TriangleTriangleIntersect(double[] p1, double[] q1, double[] r1,
                                                 double[] p2, double[] q2, double[] r2, out bool bCoplanar)
   {
      bCoplanar = false;
      double dp2, dq2, dr2;
      TriangleScratch scratch;

      scratch.EdgeU = new double[3];
      scratch.EdgeV = new double[3];
      scratch.Normal = new double[3];

      double dr1, dq1, dp1;
      double[] N2 = new double[3];

      // plane of the second triangle
      UtilityMacros.SUB(ref scratch.EdgeU, p2, r2);
      UtilityMacros.SUB(ref scratch.EdgeV, q2, r2);
      UtilityMacros.CROSS(ref N2, scratch.EdgeU, scratch.EdgeV);
      UtilityMacros.NORMALIZE(ref N2);

      // Signed distances of the first triangle's vertices from the second triangle's plane,
      // measured from r2 along the unit normal N2.
      UtilityMacros.SUB(ref scratch.EdgeU, p1, r2);
      dp1 = UtilityMacros.DOT(scratch.EdgeU, N2);
      UtilityMacros.SUB(ref scratch.EdgeU, q1, r2);
      dq1 = UtilityMacros.DOT(scratch.EdgeU, N2);
      UtilityMacros.SUB(ref scratch.EdgeU, r1, r2);
      dr1 = UtilityMacros.DOT(scratch.EdgeU, N2);

      // Snapping near-zero distances to exactly 0 makes the sign branches below treat such
      // vertices as lying on the plane.
      if (Math.Abs(dp1) <= eps) dp1 = 0d;
      if (Math.Abs(dq1) <= eps) dq1 = 0d;
      if (Math.Abs(dr1) <= eps) dr1 = 0d;

      // Rejects only when all three distances are nonzero and share a sign; any zero distance
      // makes a product 0 and the test goes on.
      if (dp1 * dq1 > 0d && dp1 * dr1 > 0d) // all vertices on the same side
         return 0;                          // no intersection occurs

      // A vertex on the plane with the other two on one side of it, or also on it, means the first
      // triangle meets that plane only there, so bCoplanar is set while testing continues.
      if (Math.Abs(dp1) <= eps && dq1 * dr1 >= -eps) bCoplanar = true;
      else if (Math.Abs(dq1) <= eps && dp1 * dr1 >= -eps) bCoplanar = true;
      else if (Math.Abs(dr1) <= eps && dp1 * dq1 >= -eps) bCoplanar = true;

      // plane of the first triangle
      UtilityMacros.SUB(ref scratch.EdgeU, q1, p1);
      // Computed after the first check so that scratch.Normal holds the first triangle's unit
      // normal, which the final CoplanarTest needs.
      UtilityMacros.SUB(ref scratch.EdgeV, r1, p1);
      UtilityMacros.CROSS(ref scratch.Normal, scratch.EdgeU, scratch.EdgeV);
      UtilityMacros.NORMALIZE(ref scratch.Normal);

      UtilityMacros.SUB(ref scratch.EdgeU, p2, r1);
      dp2 = UtilityMacros.DOT(scratch.EdgeU, scratch.Normal);
      UtilityMacros.SUB(ref scratch.EdgeU, q2, r1);
      dq2 = UtilityMacros.DOT(scratch.EdgeU, scratch.Normal);
      UtilityMacros.SUB(ref scratch.EdgeU, r2, r1);
      dr2 = UtilityMacros.DOT(scratch.EdgeU, scratch.Normal);

      if (Math.Abs(dp2) <= eps) dp2 = 0d;
      if (Math.Abs(dq2) <= eps) dq2 = 0d;
      if (Math.Abs(dr2) <= eps) dr2 = 0d;

      if (dp2 * dq2 > 0d && dp2 * dr2 > 0d) // all vertices on the same side
         return 0;                          // no intersection occurs

      if (Math.Abs(dp2) <= eps && dq2 * dr2 >= -eps) bCoplanar = true;
      else if (Math.Abs(dq2) <= eps && dp2 * dr2 >= -eps) bCoplanar = true;
      else if (Math.Abs(dr2) <= eps && dp2 * dq2 >= -eps) bCoplanar = true;

      // permute the first triangle so that its first vertex is alone on its side
      if (dp1 > 0d)
      {
         if (dq1 > 0d)
            return PermuteSecondTriangle(r1, p1, q1, p2, r2, q2, dp2, dr2, dq2, ref bCoplanar, ref scratch);
         if (dr1 > 0d)
            return PermuteSecondTriangle(q1, r1, p1, p2, r2, q2, dp2, dr2, dq2, ref bCoplanar, ref scratch);
         return PermuteSecondTriangle(p1, q1, r1, p2, q2, r2, dp2, dq2, dr2, ref bCoplanar, ref scratch);
      }
      if (dp1 < 0d)
      {
         if (dq1 < 0d)
            return PermuteSecondTriangle(r1, p1, q1, p2, q2, r2, dp2, dq2, dr2, ref bCoplanar, ref scratch);
         if (dr1 < 0d)
            return PermuteSecondTriangle(q1, r1, p1, p2, q2, r2, dp2, dq2, dr2, ref bCoplanar, ref scratch);
         return PermuteSecondTriangle(p1, q1, r1, p2, r2, q2, dp2, dr2, dq2, ref bCoplanar, ref scratch);
      }
      if (dq1 < 0d)
      {
         if (dr1 >= 0d)
            return PermuteSecondTriangle(q1, r1, p1, p2, r2, q2, dp2, dr2, dq2, ref bCoplanar, ref scratch);
         return PermuteSecondTriangle(p1, q1, r1, p2, q2, r2, dp2, dq2, dr2, ref bCoplanar, ref scratch);
      }
      if (dq1 > 0d)
      {
         if (dr1 > 0d)
            return PermuteSecondTriangle(p1, q1, r1, p2, r2, q2, dp2, dr2, dq2, ref bCoplanar, ref scratch);
         return PermuteSecondTriangle(q1, r1, p1, p2, q2, r2, dp2, dq2, dr2, ref bCoplanar, ref scratch);
      }
      if (dr1 > 0d)
         return PermuteSecondTriangle(r1, p1, q1, p2, q2, r2, dp2, dq2, dr2, ref bCoplanar, ref scratch);
      if (dr1 < 0d)
         return PermuteSecondTriangle(r1, p1, q1, p2, r2, q2, dp2, dr2, dq2, ref bCoplanar, ref scratch);

      // triangles are coplanar
      bCoplanar = true;
      return CoplanarTest(p1, q1, r1, p2, q2, r2, scratch.Normal);
   }

   /// <summary>
   /// Drops the coordinate where the normal is largest in magnitude so the projected triangles keep
   /// the most area. A tie between x and z goes to the last branch. For normal (0, 0, 1) the points
   /// keep their x and y.
   /// </summary>
   private static int CoplanarTest(double[] p1, double[] q1, double[] r1,
                                   double[] p2, double[] q2, double[] r2, double[] normal)
   {
      double[] P1 = new double[2];
      double[] Q1 = new double[2];
      double[] R1 = new double[2];
      double[] P2 = new double[2];
      double[] Q2 = new double[2];
      double[] R2 = new double[2];

      double nx = Math.Abs(normal[0]);
      double ny = Math.Abs(normal[1]);
      double nz = Math.Abs(normal[2]);

      // project onto the plane that keeps the largest area
      if (nx > nz && nx >= ny)
      {
         // p and q trade places in the first two branches; TriangleOverlapDispatch reorders each
         // triangle to counter-clockwise afterwards.
         P1[0] = q1[2]; P1[1] = q1[1];
         Q1[0] = p1[2]; Q1[1] = p1[1];
         R1[0] = r1[2]; R1[1] = r1[1];

         P2[0] = q2[2]; P2[1] = q2[1];
         Q2[0] = p2[2]; Q2[1] = p2[1];
         R2[0] = r2[2]; R2[1] = r2[1];
      }
      else if (ny > nz && ny >= nx)
      {
         P1[0] = q1[0]; P1[1] = q1[2];
         Q1[0] = p1[0]; Q1[1] = p1[2];
         R1[0] = r1[0]; R1[1] = r1[2];

         P2[0] = q2[0]; P2[1] = q2[2];
         Q2[0] = p2[0]; Q2[1] = p2[2];
         R2[0] = r2[0]; R2[1] = r2[2];
      }
      else
      {
         P1[0] = p1[0]; P1[1] = p1[1];
         Q1[0] = q1[0]; Q1[1] = q1[1];
         R1[0] = r1[0]; R1[1] = r1[1];

         P2[0] = p2[0]; P2[1] = p2[1];
         Q2[0] = q2[0]; Q2[1] = q2[1];
         R2[0] = r2[0]; R2[1] = r2[1];
      }

      return TriangleOverlapDispatch(P1, Q1, R1, P2, Q2, R2);
   }

   /// <summary>
   /// Twice the signed area of a, b, c: positive when they turn counter-clockwise and zero when
   /// collinear. For (0,0), (1,0), (0,1) it gives 1.
   /// </summary>
   private static double Orient2D(double[] a, double[] b, double[] c)
   {
      return (a[0] - c[0]) * (b[1] - c[1]) - (a[1] - c[1]) * (b[0] - c[0]);
   }

   /// <summary>
   /// Orientation-sign decision tree that CounterClockwiseTest calls for some cases with p1 outside
   /// the second triangle; it checks q1, r1 and p1 against lines through r2, p2 and q2 and returns
   /// 1 for overlap.
   /// </summary>
   private static int IntersectionTestEdge(double[] p1, double[] q1, double[] r1,
                                           double[] p2, double[] q2, double[] r2)
   {
      if (Orient2D(r2, p2, q1) >= 0d)
      {
         if (Orient2D(r2, q2, q1) <= 0d)
         {
            if (Orient2D(p1, p2, q1) > 0d)
               return Orient2D(p1, q2, q1) <= 0d ? 1 : 0;
            if (Orient2D(p1, p2, r1) >= 0d)
               return Orient2D(q1, r1, p2) >= 0d ? 1 : 0;
            return 0;
         }
         if (Orient2D(p1, q2, q1) <= 0d)
         {
            if (Orient2D(r2, q2, r1) <= 0d)
               return Orient2D(q1, r1, q2) >= 0d ? 1 : 0;
            return 0;
         }
         return 0;
      }
      if (Orient2D(r2, p2, r1) >= 0d)
      {
         if (Orient2D(q1, r1, r2) >= 0d)
            return Orient2D(p1, p2, r1) >= 0d ? 1 : 0;
         if (Orient2D(q1, r1, q2) >= 0d)
            return Orient2D(r2, r1, q2) >= 0d ? 1 : 0;
         return 0;
      }
      return 0;
   }

   /// <summary>
   /// Companion tree for CounterClockwiseTest's other outside cases, testing the first triangle's
   /// edges from p1 against r2 and p2.
   /// </summary>
   private static int IntersectionTestVertex(double[] p1, double[] q1, double[] r1,
                                             double[] p2, double[] q2, double[] r2)
   {
      if (Orient2D(r2, p2, q1) >= 0d)
      {
         if (Orient2D(p1, p2, q1) >= 0d)
            return Orient2D(p1, q1, r2) >= 0d ? 1 : 0;
         if (Orient2D(q1, r1, p2) >= 0d)
            return Orient2D(r1, p1, p2) >= 0d ? 1 : 0;
         return 0;
      }
      if (Orient2D(r2, p2, r1) >= 0d)
      {
         if (Orient2D(p1, p2, r1) >= 0d)
         {
            if (Orient2D(p1, r1, r2) >= 0d)
               return 1;
            return Orient2D(q1, r1, r2) >= 0d ? 1 : 0;
         }
         return 0;
      }
      return 0;
   }

   /// <summary>
   /// Expects both triangles counter-clockwise. Returns 1 when p1 is on or left of all three edges
   /// of the second triangle. Otherwise it picks the vertex or edge sub-test and rotates the second
   /// triangle into the order that sub-test expects.
   /// </summary>
   private static int CounterClockwiseTest(double[] p1, double[] q1, double[] r1,
                                           double[] p2, double[] q2, double[] r2)
   {
      if (Orient2D(p2, q2, p1) >= 0d)
      {
         if (Orient2D(q2, r2, p1) >= 0d)
         {
            if (Orient2D(r2, p2, p1) >= 0d)
               return 1;
            return IntersectionTestVertex(p1, q1, r1, p2, q2, r2);
         }
         if (Orient2D(r2, p2, p1) >= 0d)
            return IntersectionTestVertex(p1, q1, r1, r2, p2, q2);
         return IntersectionTestEdge(p1, q1, r1, p2, q2, r2);
      }
      if (Orient2D(q2, r2, p1) >= 0d)
      {
         if (Orient2D(r2, p2, p1) >= 0d)
            return IntersectionTestVertex(p1, q1, r1, q2, r2, p2);
         return IntersectionTestEdge(p1, q1, r1, q2, r2, p2);
      }
      return IntersectionTestEdge(p1, q1, r1, r2, p2, q2);
   }

   /// <summary>
   /// Swaps the last two vertices of any triangle with negative orientation so both reach
   /// CounterClockwiseTest counter-clockwise; an orientation of exactly 0 is left as it is.
   /// </summary>
   internal static int TriangleOverlapDispatch(double[] p1, double[] q1, double[] r1,
                                               double[] p2, double[] q2, double[] r2)
   {
      if (Orient2D(p1, q1, r1) < 0d)
      {
         if (Orient2D(p2, q2, r2) < 0d)
            return CounterClockwiseTest(p1, r1, q1, p2, r2, q2);
         return CounterClockwiseTest(p1, r1, q1, p2, q2, r2);
      }
      if (Orient2D(p2, q2, r2) < 0d)
         return CounterClockwiseTest(p1, q1, r1, p2, r2, q2);
      return CounterClockwiseTest(p1, q1, r1, p2, q2, r2);
   }

   /// <summary>
   /// Rotates the second triangle so its leading vertex is alone on its side of the first plane,
   /// and swaps the first triangle's last two vertices when that vertex lies below the other two.
   /// </summary>
   private static int PermuteSecondTriangle(double[] p1, double[] q1, double[] r1,
                                            double[] p2, double[] q2, double[] r2,
                                            double dp2, double dq2, double dr2,
                                            ref bool bCoplanar, ref TriangleScratch scratch)
   {
      if (dp2 > 0d)
      {
         if (dq2 > 0d)
            return CheckMinMax(p1, r1, q1, r2, p2, q2, ref bCoplanar, ref scratch);
         if (dr2 > 0d)
            return CheckMinMax(p1, r1, q1, q2, r2, p2, ref bCoplanar, ref scratch);
         return CheckMinMax(p1, q1, r1, p2, q2, r2, ref bCoplanar, ref scratch);
      }
      if (dp2 < 0d)
      {
         if (dq2 < 0d)
            return CheckMinMax(p1, q1, r1, r2, p2, q2, ref bCoplanar, ref scratch);
         if (dr2 < 0d)
            return CheckMinMax(p1, q1, r1, q2, r2, p2, ref bCoplanar, ref scratch);
         return CheckMinMax(p1, r1, q1, p2, q2, r2, ref bCoplanar, ref scratch);
      }
      if (dq2 < 0d)
      {
         if (dr2 >= 0d)
            return CheckMinMax(p1, r1, q1, q2, r2, p2, ref bCoplanar, ref scratch);
         return CheckMinMax(p1, q1, r1, p2, q2, r2, ref bCoplanar, ref scratch);
      }
      if (dq2 > 0d)
      {
         if (dr2 > 0d)
            return CheckMinMax(p1, r1, q1, p2, q2, r2, ref bCoplanar, ref scratch);
         return CheckMinMax(p1, q1, r1, q2, r2, p2, ref bCoplanar, ref scratch);
      }
      if (dr2 > 0d)
         return CheckMinMax(p1, q1, r1, r2, p2, q2, ref bCoplanar, ref scratch);
      if (dr2 < 0d)
         return CheckMinMax(p1, r1, q1, r2, p2, q2, ref bCoplanar, ref scratch);

      // triangles are coplanar
      bCoplanar = true;
      return CoplanarTest(p1, q1, r1, p2, q2, r2, scratch.Normal);
   }

   /// <summary>
   /// With p1 and p2 leading, the triangles meet only if q2 is not above the plane through q1, p2
   /// and p1, and r2 is not above the plane through p1, p2 and r1. A value beyond eps returns 0, a
   /// value within eps sets bCoplanar, and passing both returns 1. This overwrites scratch.Normal.
   /// </summary>
   private static int CheckMinMax(double[] p1, double[] q1, double[] r1,
                                  double[] p2, double[] q2, double[] r2,
                                  ref bool bCoplanar, ref TriangleScratch scratch)
   {
      UtilityMacros.SUB(ref scratch.EdgeU, p2, q1);
      UtilityMacros.SUB(ref scratch.EdgeV, p1, q1);
      UtilityMacros.CROSS(ref scratch.Normal, scratch.EdgeU, scratch.EdgeV);
      UtilityMacros.NORMALIZE(ref scratch.Normal);
      UtilityMacros.SUB(ref scratch.EdgeU, q2, q1);
      double first = UtilityMacros.DOT(scratch.EdgeU, scratch.Normal);
      if (first > eps)
         return 0;
      if (first >= -eps)
         bCoplanar = true;

      UtilityMacros.SUB(ref scratch.EdgeU, p2, p1);
      UtilityMacros.SUB(ref scratch.EdgeV, r1, p1);
      UtilityMacros.CROSS(ref scratch.Normal, scratch.EdgeU, scratch.EdgeV);
      UtilityMacros.NORMALIZE(ref scratch.Normal);
      UtilityMacros.SUB(ref scratch.EdgeU, r2, p1);
      double second = UtilityMacros.DOT(scratch.EdgeU, scratch.Normal);
      if (second > eps)
         return 0;
      if (second >= -eps)
         bCoplanar = true;

      return 1;
   }

   /// <summary>
   /// Three work arrays passed by ref so every helper fills the same buffers; Normal serves as the
   /// first triangle's plane normal until CheckMinMax reuses it.
   /// </summary>
   [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
   private struct TriangleScratch
   {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public double[] Normal;
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public double[] EdgeU;
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public double[] EdgeV;
   }
}
