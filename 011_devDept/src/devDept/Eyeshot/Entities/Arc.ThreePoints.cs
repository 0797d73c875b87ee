using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Arc
    {
        /// <summary>
        /// Constructor requiring three points: the arc runs from the first through the second to
        /// the third. With flip set, it runs the other way, from the third to the first.
        /// </summary>
        public Arc(Point3D first, Point3D second, Point3D third, bool flip) : this(CircumPlane(first, second, third), first, third)
        {
            if (flip)
                Reverse();
        }

        private Arc(Plane plane, Point3D start, Point3D end) : this(plane, plane.Origin, plane.Origin.DistanceTo(start), start, end, false)
        {
        }

        /// <summary>
        /// The plane of three points with its origin at the centre of the circle through them,
        /// turned so that running counter-clockwise about its normal visits them in order.
        /// </summary>
        private static Plane CircumPlane(Point3D first, Point3D second, Point3D third)
        {
            Vector3D a = new Vector3D(third, first);
            Vector3D b = new Vector3D(third, second);
            Vector3D normal = Vector3D.Cross(a, b);
            double n2 = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
            if (n2 == 0)
                throw new EyeshotException("The three points are collinear.");

            // Centre of the circle through the points: third + ((|a|²b - |b|²a) × (a × b)) / (2 |a × b|²).
            Vector3D v = Vector3D.Cross((a * a) * b - (b * b) * a, normal);
            Point3D center = new Point3D(third.X + v.X / (2 * n2), third.Y + v.Y / (2 * n2), third.Z + v.Z / (2 * n2));

            Vector3D xAxis = new Vector3D(center, first);
            xAxis.Normalize();
            normal.Normalize();
            Vector3D yAxis = Vector3D.Cross(normal, xAxis);
            return new Plane(center, xAxis, yAxis);
        }
    }
}
