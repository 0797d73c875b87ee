using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class LinearPath
    {
        /// <summary>
        /// Constructor of the closed rectangle (in XY) with two opposite corners, running
        /// counter-clockwise from the first.
        /// </summary>
        public LinearPath(Point2D corner, Point2D oppositeCorner)
            : this(new Point3D(corner.X, corner.Y, 0), new Point3D(oppositeCorner.X, corner.Y, 0), new Point3D(oppositeCorner.X, oppositeCorner.Y, 0), new Point3D(corner.X, oppositeCorner.Y, 0), new Point3D(corner.X, corner.Y, 0))
        {
        }

        /// <summary>
        /// The polyline offset by a distance in a plane: each span moved to its right (to its left
        /// when the distance is negative) and neighbouring spans joined where their lines meet.
        /// Gives one polyline.
        /// </summary>
        public ICurve[] QuickOffset(double distance, Plane plane)
        {
            List<Point2D> pts = new List<Point2D>();
            foreach (Point3D v in _vertices)
            {
                Point2D p = plane.Project(v);
                if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > 1e-12)
                    pts.Add(p);
            }
            if (pts.Count < 2)
                return new ICurve[] { (ICurve)Clone() };

            bool closed = pts.Count > 3 && pts[0].DistanceTo(pts[pts.Count - 1]) <= 1e-9;
            int spans = pts.Count - 1;
            Point2D[] a = new Point2D[spans], b = new Point2D[spans];
            for (int i = 0; i < spans; i++)
            {
                double dx = pts[i + 1].X - pts[i].X, dy = pts[i + 1].Y - pts[i].Y;
                double len = Math.Sqrt(dx * dx + dy * dy);
                // the right of the span
                double nx = dy / len * distance, ny = -dx / len * distance;
                a[i] = new Point2D(pts[i].X + nx, pts[i].Y + ny);
                b[i] = new Point2D(pts[i + 1].X + nx, pts[i + 1].Y + ny);
            }

            List<Point2D> result = new List<Point2D>(spans + 1);
            result.Add(closed ? Join(a[spans - 1], b[spans - 1], a[0], b[0]) : a[0]);
            for (int i = 1; i < spans; i++)
                result.Add(Join(a[i - 1], b[i - 1], a[i], b[i]));
            result.Add(closed ? (Point2D)result[0].Clone() : b[spans - 1]);

            Point3D[] vertices = new Point3D[result.Count];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = plane.PointAt(result[i]);
            return new ICurve[] { new LinearPath(vertices) };
        }

        /// <summary>
        /// Where the line through a0-a1 meets the line through b0-b1; the middle of a1 and b0 when
        /// they are parallel.
        /// </summary>
        private static Point2D Join(Point2D a0, Point2D a1, Point2D b0, Point2D b1)
        {
            return Segment2D.IntersectionLine(new Segment2D(a0, a1), new Segment2D(b0, b1), out Point2D crossing) ? crossing : Point2D.MidPoint(a1, b0);
        }

        /// <summary>
        /// A helix about the Z axis going down at the given angle from the height to 0, where it
        /// ends at (radius, 0, 0): counter-clockwise seen from above, clockwise when reverseTwist.
        /// Its chords stray at most the tolerance from it.
        /// </summary>
        public static LinearPath CreateHelix(double radius, double angle, double height, double tolerance, bool reverseTwist)
        {
            double drop = radius * Math.Tan(angle);
            if (height <= 0 || radius <= 0 || drop <= 0)
                return new LinearPath(new Point3D(radius, 0, Math.Max(height, 0)), new Point3D(radius, 0, 0));

            double sweep = height / drop;
            int n = Utility.NumberOfSegments(radius, sweep, tolerance, Math.PI / 8);
            double sign = reverseTwist ? 1 : -1;
            Point3D[] points = new Point3D[n + 1];
            for (int i = 0; i <= n; i++)
            {
                double t = (double)i / n;
                double a = sign * sweep * (1 - t);
                points[i] = new Point3D(radius * Math.Cos(a), radius * Math.Sin(a), height * (1 - t));
            }
            return new LinearPath(points);
        }
    }
}
