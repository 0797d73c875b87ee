using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Where two curves meet: the search runs on their NURBS forms and the parameters are then
    /// given on the curves themselves.
    /// </summary>
    internal static class CurveIntersection
    {
        /// <summary>
        /// The points where the two curves meet (gaps up to maxGap included) as InterPoints: u on
        /// the first curve, s on the second. With computeParameters a curve that is not a NURBS
        /// curve gets the parameter of its own point closest to the intersection, rather than the
        /// parameter on its NURBS form.
        /// </summary>
        internal static Point3D[] Intersect(ICurve first, ICurve second, double maxGap, bool computeParameters)
        {
            Curve n1 = first.GetNurbsForm();
            Curve n2 = second.GetNurbsForm();

            n1.ControlBoundingBox(out Point3D min1, out Point3D max1);
            n2.ControlBoundingBox(out Point3D min2, out Point3D max2);
            // A NURBS curve lies in the box of its control points.
            for (int i = 0; i < 3; i++)
            {
                if (!Utility.DoOverlapOrTouch(min1[i], max1[i], min2[i], max2[i], maxGap))
                    return new Point3D[0];
            }

            double size = Math.Min(new Size3D(min1, max1).Diagonal, new Size3D(min2, max2).Diagonal);
            Point3D[] points = Utility.SearchIntersections(n1, n2, maxGap, size, false, 0, null);

            if (computeParameters)
            {
                foreach (InterPoint p in points)
                {
                    if (!(first is Curve))
                    {
                        first.ClosestPointTo(p, out double u);
                        p.u = u;
                    }
                    if (!(second is Curve))
                    {
                        second.ClosestPointTo(p, out double s);
                        p.s = s;
                    }
                }
            }

            return points;
        }
    }
}
