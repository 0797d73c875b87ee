using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A straight segment between two points. The parameter runs from 0 at the start point to
    /// the length of the segment at the end point.
    /// </summary>
    [Serializable]
    public partial class Line : Entity, ICurve
    {
        /// <summary>
        /// Constructor requiring the two end points. The points are used as they are, not copied.
        /// </summary>
        public Line(Point3D start, Point3D end) : base(entityNatureType.Wire)
        {
            _vertices = new Point3D[] { start, end };
            EdgeIndex = -1;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring the coordinates of the end points on the XY plane.
        /// </summary>
        public Line(double x1, double y1, double x2, double y2) : this(new Point3D(x1, y1, 0), new Point3D(x2, y2, 0))
        {
        }

        /// <summary>
        /// Constructor requiring the coordinates of the end points.
        /// </summary>
        public Line(double x1, double y1, double z1, double x2, double y2, double z2) : this(new Point3D(x1, y1, z1), new Point3D(x2, y2, z2))
        {
        }

        /// <summary>
        /// Constructor requiring a plane and the end points in plane coordinates.
        /// </summary>
        public Line(Plane plane, Point2D start, Point2D end) : this(plane.PointAt(start.X, start.Y), plane.PointAt(end.X, end.Y))
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Line(Line another) : base(another)
        {
            EdgeIndex = another.EdgeIndex;
        }

        /// <summary>
        /// The start point.
        /// </summary>
        public Point3D StartPoint
        {
            get { return _vertices[0]; }
            set { _vertices[0] = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// The end point.
        /// </summary>
        public Point3D EndPoint
        {
            get { return _vertices[1]; }
            set { _vertices[1] = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// The point halfway between start and end.
        /// </summary>
        public Point3D MidPoint
        {
            get { return new Point3D((_vertices[0].X + _vertices[1].X) / 2, (_vertices[0].Y + _vertices[1].Y) / 2, (_vertices[0].Z + _vertices[1].Z) / 2); }
        }

        /// <summary>
        /// The vector from start to end (not normalized).
        /// </summary>
        public Vector3D Direction
        {
            get { return new Vector3D(_vertices[1].X - _vertices[0].X, _vertices[1].Y - _vertices[0].Y, _vertices[1].Z - _vertices[0].Z); }
        }

        /// <inheritdoc/>
        public int EdgeIndex { get; set; }

        /// <inheritdoc/>
        public bool FromBooleanIntersection { get; set; }

        /// <inheritdoc/>
        public Vector3D StartTangent
        {
            get { return UnitDirection(); }
        }

        /// <inheritdoc/>
        public Vector3D EndTangent
        {
            get { return UnitDirection(); }
        }

        /// <inheritdoc/>
        public Interval Domain
        {
            get { return new Interval(0, Length()); }
        }

        /// <summary>
        /// A segment is never closed.
        /// </summary>
        public bool IsClosed
        {
            get { return false; }
        }

        /// <summary>
        /// True when both ends are the same point.
        /// </summary>
        public bool IsPoint
        {
            get { return Length() == 0; }
        }

        private Vector3D UnitDirection()
        {
            Vector3D dir = Direction;
            double len = Length();
            return len > 0 ? new Vector3D(dir.X / len, dir.Y / len, dir.Z / len) : dir;
        }

        /// <inheritdoc/>
        public double Length()
        {
            return Point3D.Distance(_vertices[0], _vertices[1]);
        }

        /// <inheritdoc/>
        public Point3D PointAt(double t)
        {
            double len = Length();
            double f = len > 0 ? t / len : 0;
            Point3D s = _vertices[0], e = _vertices[1];
            return new Point3D(s.X + (e.X - s.X) * f, s.Y + (e.Y - s.Y) * f, s.Z + (e.Z - s.Z) * f);
        }

        /// <inheritdoc/>
        public Vector3D TangentAt(double t)
        {
            return UnitDirection();
        }

        /// <inheritdoc/>
        public void Reverse()
        {
            Point3D tmp = _vertices[0];
            _vertices[0] = _vertices[1];
            _vertices[1] = tmp;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Finds the parameter of the point closest to the given point; it is clamped to the
        /// segment.
        /// </summary>
        public void ClosestPointTo(Point3D point, out double t)
        {
            Project(point, out t);
            t = Math.Max(0, Math.Min(Length(), t));
        }

        /// <summary>
        /// Projects a point on the line through the segment. Returns false when the foot lies
        /// outside the segment; t is the unclamped parameter.
        /// </summary>
        public bool Project(Point3D point, out double t)
        {
            double len = Length();
            if (len == 0)
            {
                t = 0;
                return false;
            }

            Point3D s = _vertices[0];
            Vector3D dir = Direction;
            t = ((point.X - s.X) * dir.X + (point.Y - s.Y) * dir.Y + (point.Z - s.Z) * dir.Z) / len;
            return t >= 0 && t <= len;
        }

        /// <inheritdoc/>
        public bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t0 == t1)
                return false;

            Line line = new Line(PointAt(t0), PointAt(t1));
            line.CopyAttributes(this);
            sub = line;
            return true;
        }

        /// <inheritdoc/>
        public bool TrimAt(double t, bool flipSide)
        {
            if (t <= 0 || t >= Length())
                return false;

            Point3D p = PointAt(t);
            if (flipSide)
                _vertices[0] = p;
            else
                _vertices[1] = p;

            UpdateBoundingBox();
            RegenMode = regenType.RegenAndCompile;
            return true;
        }

        /// <summary>
        /// A segment lies in many planes: the one returned contains the segment and, where
        /// possible, is parallel to the world Z axis or to the XY plane.
        /// </summary>
        public bool IsPlanar(double tol, out Plane plane)
        {
            Vector3D dir = UnitDirection();
            Vector3D other = Math.Abs(dir.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(1, 0, 0);
            Vector3D normal = Vector3D.Cross(dir, other);
            normal.Normalize();
            Vector3D yAxis = Vector3D.Cross(normal, dir);
            plane = new Plane(_vertices[0], dir, yAxis);
            return true;
        }

        /// <inheritdoc/>
        public bool IsInPlane(Plane plane, double tol)
        {
            return Math.Abs(plane.DistanceTo(_vertices[0])) <= tol && Math.Abs(plane.DistanceTo(_vertices[1])) <= tol;
        }

        /// <inheritdoc/>
        public bool SplitBy(Point3D point, out ICurve lower, out ICurve upper)
        {
            ClosestPointTo(point, out double t);
            Interval d = Domain;
            upper = null;
            return SubCurve(d.t0, t, out lower) & SubCurve(t, d.t1, out upper);
        }

        /// <summary>
        /// A segment is linear, unless both ends are one point.
        /// </summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            line = new Segment3D(_vertices[0], _vertices[1]);
            return !IsPoint;
        }

        /// <inheritdoc/>
        public ICurve[] GetIndividualCurves()
        {
            return new ICurve[] { this };
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Line(this);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return "Line " + _vertices[0] + " - " + _vertices[1];
        }
    }
}
