using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A part of a circle, running counter-clockwise about the plane normal from the start angle
    /// to the end angle (radians, measured from the plane X axis).
    /// </summary>
    [Serializable]
    public partial class Arc : Circle
    {
        private double startAngle;
        private double endAngle;

        /// <summary>
        /// Constructor requiring plane, centre, radius and the start and end angles. An end angle
        /// smaller than the start angle is moved up by whole turns.
        /// </summary>
        public Arc(Plane plane, Point3D center, double radius, double startAngle, double endAngle) : base(plane, center, radius)
        {
            SetAngles(startAngle, endAngle);
        }

        /// <summary>
        /// Constructor requiring plane, centre in plane coordinates, radius and the start and end
        /// angles.
        /// </summary>
        public Arc(Plane plane, Point2D center, double radius, double startAngle, double endAngle) : this(plane, plane.PointAt(center.X, center.Y), radius, startAngle, endAngle)
        {
        }

        /// <summary>
        /// Constructor requiring plane and centre, start and end point in plane coordinates; the arc runs
        /// counterclockwise from start to end, with the radius of the start point.
        /// </summary>
        public Arc(Plane plane, Point2D center, Point2D start, Point2D end) : this(plane, center, center.DistanceTo(start), Math.Atan2(start.Y - center.Y, start.X - center.X), ArcEndAngle(center, start, end))
        {
        }

        private static double ArcEndAngle(Point2D center, Point2D start, Point2D end)
        {
            double startAngle = Math.Atan2(start.Y - center.Y, start.X - center.X);
            double endAngle = Math.Atan2(end.Y - center.Y, end.X - center.X);
            return endAngle <= startAngle ? endAngle + 2 * Math.PI : endAngle;
        }

        /// <summary>
        /// Constructor requiring plane, centre, radius and the angle swept from the plane X axis.
        /// </summary>
        public Arc(Plane plane, Point3D center, double radius, double angleInRadians) : this(plane, center, radius, 0, angleInRadians)
        {
        }

        /// <summary>
        /// Constructor requiring centre, radius and angles of an arc parallel to the XY plane.
        /// </summary>
        public Arc(Point3D center, double radius, double startAngle, double endAngle) : this(Plane.XY, center, radius, startAngle, endAngle)
        {
        }

        /// <summary>
        /// Constructor requiring the centre and the start and end points: the arc lies in the plane
        /// of the three points and turns from start towards end the short way (less than half a turn).
        /// </summary>
        public Arc(Point3D center, Point3D start, Point3D end) : this(new Plane(center, start, end), center, center.DistanceTo(start), start, end, false)
        {
        }

        /// <summary>
        /// Constructor requiring plane, centre, radius and the start and end points; the angles
        /// are those of the points around the centre.
        /// </summary>
        public Arc(Plane plane, Point3D center, double radius, Point3D start, Point3D end) : this(plane, center, radius, start, end, false)
        {
        }

        /// <summary>
        /// Constructor requiring plane, centre, radius and the start and end points. With flip
        /// set, the arc runs clockwise from start to end: it is built on the reversed plane.
        /// </summary>
        public Arc(Plane plane, Point3D center, double radius, Point3D start, Point3D end, bool flip) : base(plane, center, radius)
        {
            if (flip)
            {
                this.plane.AxisY = -this.plane.AxisY;
                this.plane.AxisZ = -this.plane.AxisZ;
            }

            double a0 = AngleOf(start);
            double a1 = AngleOf(end);
            SetAngles(a0, a1 <= a0 ? a1 + 2 * Math.PI : a1);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Arc(Arc another) : base(another)
        {
            startAngle = another.startAngle;
            endAngle = another.endAngle;
        }

        internal void SetAngles(double start, double end)
        {
            startAngle = start;
            while (end < start)
                end += 2 * Math.PI;
            endAngle = end;
            UpdateBoundingBox();
        }

        /// <summary>
        /// The start angle in radians.
        /// </summary>
        public double StartAngle
        {
            get { return startAngle; }
        }

        /// <summary>
        /// The end angle in radians.
        /// </summary>
        public double EndAngle
        {
            get { return endAngle; }
        }

        /// <summary>
        /// The angle swept by the arc in radians.
        /// </summary>
        public double AngleInRadians
        {
            get { return endAngle - startAngle; }
        }

        /// <summary>
        /// True when the arc spans a full turn.
        /// </summary>
        public bool IsCircle
        {
            get { return Math.Abs(AngleInRadians) >= 2 * Math.PI - 1e-10; }
        }

        /// <summary>
        /// The point halfway along the arc.
        /// </summary>
        public Point3D MidPoint
        {
            get { return PointAt((startAngle + endAngle) / 2); }
        }

        /// <summary>
        /// The angular domain [start angle, end angle].
        /// </summary>
        public override Interval Domain
        {
            get { return new Interval(startAngle, endAngle); }
        }

        /// <summary>
        /// Closed only when it sweeps a full turn.
        /// </summary>
        public override bool IsClosed
        {
            get { return endAngle - startAngle >= 2 * Math.PI - 1e-12; }
        }

        /// <summary>
        /// Reverses the direction: the plane is flipped and the domain mirrored, so the old end
        /// point becomes the start point.
        /// </summary>
        public override void Reverse()
        {
            base.Reverse();
            double start = -endAngle;
            double end = -startAngle;
            startAngle = start;
            endAngle = end;
        }

        /// <summary>
        /// Keeps the part before t, or after it when flipSide is true. Returns false when t is not
        /// strictly inside the domain.
        /// </summary>
        public override bool TrimAt(double t, bool flipSide)
        {
            if (t <= startAngle || t >= endAngle)
                return false;

            if (flipSide)
                startAngle = t;
            else
                endAngle = t;

            UpdateBoundingBox();
            RegenMode = regenType.RegenAndCompile;
            return true;
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Arc(this);
        }
    }
}
