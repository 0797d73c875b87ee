using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Cuts a segment by the edges of the polygons of a region and keeps the pieces inside it.
    /// </summary>
    internal static class SegmentSplitter
    {
        /// <summary>
        /// The pieces of the segment inside the region bounded by the polygons (even-odd rule, so
        /// holes count), in order from P0 to P1; touching pieces are joined.
        /// </summary>
        public static Segment2D[] GetInsideSegments(Segment2D segment, IList<Polygon2D> regions)
        {
            double dx = segment.P1.X - segment.P0.X, dy = segment.P1.Y - segment.P0.Y;

            List<double> cuts = new List<double> { 0, 1 };

            foreach (Polygon2D polygon in regions)
            {
                Point2D[] pts = polygon.Points;
                for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
                {
                    double ex = pts[i].X - pts[j].X, ey = pts[i].Y - pts[j].Y;
                    double den = dx * ey - dy * ex;
                    if (den == 0)
                        continue;

                    double wx = pts[j].X - segment.P0.X, wy = pts[j].Y - segment.P0.Y;
                    double t = (wx * ey - wy * ex) / den;
                    double u = (wx * dy - wy * dx) / den;
                    if (t > 0 && t < 1 && u >= 0 && u <= 1)
                        cuts.Add(t);
                }
            }

            cuts.Sort();

            List<Segment2D> inside = new List<Segment2D>();
            double start = -1;

            for (int k = 0; k < cuts.Count - 1; k++)
            {
                double t0 = cuts[k], t1 = cuts[k + 1];
                if (t1 - t0 <= 0)
                    continue;

                bool isIn = Utility.PointInPolygon(segment.PointAt((t0 + t1) / 2), regions);

                if (isIn && start < 0)
                    start = t0;
                else if (!isIn && start >= 0)
                {
                    inside.Add(new Segment2D(segment.PointAt(start), segment.PointAt(t0)));
                    start = -1;
                }
            }

            if (start >= 0)
                inside.Add(new Segment2D(segment.PointAt(start), segment.PointAt(1)));

            return inside.ToArray();
        }
    }
}
