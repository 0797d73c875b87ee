using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An angle measured counter-clockwise on the dimension plane, at the plane origin, from the first
    /// extension line point to the second; the value is written in degrees.
    /// </summary>
    [Serializable]
    public class AngularDim : Dimension
    {
        /// <summary>The angle at the origin of plane from start to end.</summary>
        public AngularDim(Plane plane, Point3D start, Point3D end, Point3D dimLinePosition, double textHeight)
            : base(plane, start, end, dimLinePosition, textHeight)
        {
            UpdateText();
        }

        /// <summary>
        /// The angle between two lines, at their crossing, in the one of the four angles they make that
        /// holds quadrantPoint.
        /// </summary>
        public AngularDim(Plane plane, Line line1, Line line2, Point3D quadrantPoint, Point3D dimLinePosition, double textHeight)
            : this(LegsPlane(plane, line1, line2), Leg(plane, line1, line2, quadrantPoint, true), Leg(plane, line1, line2, quadrantPoint, false), dimLinePosition, textHeight)
        {
        }

        /// <summary>
        /// The angle at <paramref name="center"/> from <paramref name="start"/> to <paramref name="end"/>,
        /// measured in <paramref name="plane"/> (its origin is moved to the center).
        /// </summary>
        public AngularDim(Plane plane, Point3D center, Point3D start, Point3D end, Point3D dimLinePosition, double textHeight)
            : this(new Plane(center, plane.AxisX, plane.AxisY), start, end, dimLinePosition, textHeight)
        {
        }

        protected AngularDim(AngularDim another) : base(another)
        {
        }

        public override double Value
        {
            get
            {
                Point2D a = Plane.Project(ExtLine1), b = Plane.Project(ExtLine2);
                double angle = Math.Atan2(b.Y, b.X) - Math.Atan2(a.Y, a.X);
                if (angle < 0)
                    angle += 2 * Math.PI;
                return Utility.RadToDeg(angle);
            }
        }

        /// <summary>
        /// The arc the dimension line runs along: centred at the plane origin, through the dimension line
        /// position, from the first extension line's direction to the second's.
        /// </summary>
        /// <summary>The radius of the dimension arc.</summary>
        public double Radius => UnderlyingArc.Radius;

        /// <summary>The angle, in radians in the plane, where the dimension arc starts.</summary>
        public double StartAngle => UnderlyingArc.Domain.t0;

        /// <summary>The angle, in radians in the plane, where the dimension arc ends.</summary>
        public double EndAngle => UnderlyingArc.Domain.t1;

        public Arc UnderlyingArc
        {
            get
            {
                Point2D a = Plane.Project(ExtLine1), position = Plane.Project(DimLinePosition);
                double radius = Math.Sqrt(position.X * position.X + position.Y * position.Y);
                if (radius == 0)
                    radius = Math.Sqrt(a.X * a.X + a.Y * a.Y);
                double start = Math.Atan2(a.Y, a.X);
                return new Arc(Plane, Plane.Origin, radius, start, start + Utility.DegToRad(Value));
            }
        }

        /// <summary>The plane's axes with the origin at the lines' crossing (at the first line's start when they are parallel).</summary>
        private static Plane LegsPlane(Plane plane, Line line1, Line line2)
        {
            return new Plane(Crossing(plane, line1, line2, out _, out _, out _), plane.AxisX, plane.AxisY);
        }

        private static Point3D Crossing(Plane plane, Line line1, Line line2, out Point2D origin, out Vector2D d1, out Vector2D d2)
        {
            Point2D s1 = plane.Project(line1.StartPoint), e1 = plane.Project(line1.EndPoint);
            Point2D s2 = plane.Project(line2.StartPoint), e2 = plane.Project(line2.EndPoint);
            d1 = new Vector2D(e1.X - s1.X, e1.Y - s1.Y);
            d2 = new Vector2D(e2.X - s2.X, e2.Y - s2.Y);
            double cross = d1.X * d2.Y - d1.Y * d2.X;
            double t = cross != 0 ? ((s2.X - s1.X) * d2.Y - (s2.Y - s1.Y) * d2.X) / cross : 0;
            origin = new Point2D(s1.X + t * d1.X, s1.Y + t * d1.Y);
            return plane.PointAt(origin);
        }

        /// <summary>
        /// The end of a line on the leg of the angle that holds quadrantPoint: quadrantPoint is read in
        /// the two lines' directions and each sign picks the leg along or against its line. The legs
        /// are taken counter-clockwise, so the first leg is the one the angle starts from.
        /// </summary>
        private static Point3D Leg(Plane plane, Line line1, Line line2, Point3D quadrantPoint, bool first)
        {
            Crossing(plane, line1, line2, out Point2D origin, out Vector2D d1, out Vector2D d2);
            Point2D q = plane.Project(quadrantPoint);
            double qx = q.X - origin.X, qy = q.Y - origin.Y;
            double cross = d1.X * d2.Y - d1.Y * d2.X;
            double u = cross != 0 ? (qx * d2.Y - qy * d2.X) / cross : d1.X * qx + d1.Y * qy;
            double w = cross != 0 ? (d1.X * qy - d1.Y * qx) / cross : d2.X * qx + d2.Y * qy;
            Vector2D leg1 = u >= 0 ? d1 : new Vector2D(-d1.X, -d1.Y);
            Vector2D leg2 = w >= 0 ? d2 : new Vector2D(-d2.X, -d2.Y);
            // Counter-clockwise from leg1 to leg2 when their cross product is positive.
            if (leg1.X * leg2.Y - leg1.Y * leg2.X < 0)
            {
                Vector2D swap = leg1;
                leg1 = leg2;
                leg2 = swap;
            }
            Vector2D leg = first ? leg1 : leg2;
            return plane.PointAt(new Point2D(origin.X + leg.X, origin.Y + leg.Y));
        }

        public override object Clone()
        {
            return new AngularDim(this);
        }
    }
}
