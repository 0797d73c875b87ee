using System;
using System.Collections.Generic;
using ClipperLib;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Region
    {
        /// <summary>
        /// Creates a rectangular region in a plane parallel to XY at the given elevation, its corner
        /// at (x, y), running counter-clockwise (clockwise when asked).
        /// </summary>
        public static Region CreateRectangle(double x, double y, double width, double height, double elevation, bool clockwise)
        {
            Point3D[] corners =
            {
                new Point3D(x, y, elevation), new Point3D(x + width, y, elevation), new Point3D(x + width, y + height, elevation),
                new Point3D(x, y + height, elevation), new Point3D(x, y, elevation)
            };
            if (clockwise)
                Array.Reverse(corners);
            return new Region(new LinearPath(corners), new Plane(new Point3D(0, 0, elevation), Vector3D.AxisX, Vector3D.AxisY));
        }

        /// <summary>
        /// The area the contours enclose (holes taken away) and its centroid.
        /// </summary>
        public double GetArea(out Point3D centroid)
        {
            List<Point2D[]> loops = GetContourLoops(0.01);
            double area = 0, cx = 0, cy = 0;
            for (int k = 0; k < loops.Count; k++)
            {
                Point2D[] loop = loops[k];
                double a = 0, x = 0, y = 0;
                for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
                {
                    double cross = loop[j].X * loop[i].Y - loop[i].X * loop[j].Y;
                    a += cross;
                    x += (loop[j].X + loop[i].X) * cross;
                    y += (loop[j].Y + loop[i].Y) * cross;
                }
                // a hole lies inside an odd number of the other contours
                int inside = 0;
                for (int m = 0; m < loops.Count; m++)
                    if (m != k && Utility.PointInPolygon(loop[0], loops[m]))
                        inside++;
                double sign = (inside % 2 == 1 ? -1 : 1) * Math.Sign(a);
                area += sign * a / 2;
                cx += sign * x / 6;
                cy += sign * y / 6;
            }
            centroid = area != 0 ? plane.PointAt(cx / area, cy / area) : plane.Origin;
            return area;
        }

        /// <summary>
        /// The contours offset by a distance (outward when positive, inward when negative), sharp
        /// corners joined as asked; each closed and in the plane of the region.
        /// </summary>
        public ICurve[] QuickOffset(double distance, cornerType corner)
        {
            return QuickOffset(distance, 0.01, corner == cornerType.Round ? JoinType.Round : JoinType.Miter);
        }

        /// <summary>
        /// The contours offset by a distance (outward when positive, inward when negative), corners
        /// joined by miters; each closed and in the plane of the region.
        /// </summary>
        public ICurve[] QuickOffset(double distance, double tolerance)
        {
            return QuickOffset(distance, tolerance > 0 ? tolerance : 0.01, JoinType.Miter);
        }

        private ICurve[] QuickOffset(double distance, double tolerance, JoinType join)
        {
            List<Point2D[]> loops = GetContourLoops(tolerance);
            double max = 1;
            foreach (Point2D[] loop in loops)
                foreach (Point2D p in loop)
                    max = Math.Max(max, Math.Max(Math.Abs(p.X), Math.Abs(p.Y)));
            max += Math.Abs(distance);
            double scale = 1e9 / max;

            PathOffsetter offsetter = new PathOffsetter(2, tolerance * scale);
            List<List<IntPoint>> paths = new List<List<IntPoint>>();
            foreach (Point2D[] loop in loops)
            {
                List<IntPoint> path = new List<IntPoint>(loop.Length);
                foreach (Point2D p in loop)
                    path.Add(new IntPoint((long)Math.Round(p.X * scale), (long)Math.Round(p.Y * scale)));
                paths.Add(path);
            }
            offsetter.AddPaths(paths, join, EndType.ClosedPolygon);

            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            offsetter.Execute(ref solution, distance * scale);

            List<ICurve> result = new List<ICurve>(solution.Count);
            foreach (List<IntPoint> path in solution)
            {
                if (path.Count < 3)
                    continue;
                Point3D[] pts = new Point3D[path.Count + 1];
                for (int i = 0; i < path.Count; i++)
                    pts[i] = plane.PointAt(path[i].X / scale, path[i].Y / scale);
                pts[path.Count] = (Point3D)pts[0].Clone();
                result.Add(new LinearPath(pts));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The contours offset by a distance (outward when positive, inward when negative) on an
        /// integer grid laid over the region, with round corners within the tolerance; each closed
        /// and in the plane of the region. Gives the grid used.
        /// </summary>
        public ICurve[] OffsetOnGrid(double distance, double tolerance, out IntegerGrid grid)
        {
            List<Point2D[]> loops = GetContourLoops(tolerance);
            Point2D min = new Point2D(double.MaxValue, double.MaxValue);
            Point2D max = new Point2D(double.MinValue, double.MinValue);
            foreach (Point2D[] loop in loops)
                foreach (Point2D p in loop)
                {
                    min.X = Math.Min(min.X, p.X);
                    min.Y = Math.Min(min.Y, p.Y);
                    max.X = Math.Max(max.X, p.X);
                    max.Y = Math.Max(max.Y, p.Y);
                }
            double margin = Math.Abs(distance) + tolerance;
            grid = new IntegerGrid(524288, new Point2D(min.X - margin, min.Y - margin), new Point2D(max.X + margin, max.Y + margin));
            if (loops.Count == 0)
                return new ICurve[0];

            ClipperUtility clipper = new ClipperUtility(2, tolerance * grid.Scale);
            foreach (Point2D[] loop in loops)
                clipper.AddContour(grid, loop);
            Point3D[][] offset = clipper.Execute(distance * grid.Scale, grid, 0, false);

            List<ICurve> result = new List<ICurve>(offset.Length);
            foreach (Point3D[] pts in offset)
            {
                if (pts.Length < 4)
                    continue;
                Point3D[] onPlane = new Point3D[pts.Length];
                for (int i = 0; i < pts.Length; i++)
                    onPlane[i] = plane.PointAt(pts[i].X, pts[i].Y);
                result.Add(new LinearPath(onPlane));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The contours as closed polygons in plane coordinates (curves divided within the
        /// tolerance), without the repeated closing vertex.
        /// </summary>
        private List<Point2D[]> GetContourLoops(double tolerance)
        {
            List<Point2D[]> loops = new List<Point2D[]>(contourList.Count);
            foreach (ICurve c in contourList)
            {
                Entity e = (Entity)c;
                Point3D[] vertices = e is LinearPath ? e.Vertices : null;
                if (vertices == null)
                {
                    Entity copy = (Entity)e.Clone();
                    copy.Regen(tolerance);
                    vertices = copy.Vertices;
                }
                if (vertices == null || vertices.Length < 3)
                    continue;
                int n = vertices.Length;
                if (vertices[0].DistanceTo(vertices[n - 1]) <= 1e-9)
                    n--;
                Point2D[] loop = new Point2D[n];
                for (int i = 0; i < n; i++)
                    loop[i] = plane.Project(vertices[i]);
                loops.Add(loop);
            }
            return loops;
        }
    }
}
