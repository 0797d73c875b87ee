using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A polyline through its vertices. The parameter is the length run along the polyline from
    /// the first vertex; it is closed when the last vertex repeats the first.
    /// </summary>
    [Serializable]
    public partial class LinearPath : Entity, ICurve
    {
        /// <summary>
        /// Constructor requiring the vertices. The points are used as they are, not copied.
        /// </summary>
        public LinearPath(params Point3D[] points) : base(entityNatureType.Wire)
        {
            _vertices = points;
            EdgeIndex = -1;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring the list of vertices.
        /// </summary>
        public LinearPath(IList<Point3D> points) : this(ToArray(points))
        {
        }

        /// <summary>
        /// Constructor requiring a plane and the vertices in plane coordinates.
        /// </summary>
        public LinearPath(Plane plane, params Point2D[] points) : this(ToSpace(plane, points))
        {
        }

        /// <summary>
        /// Constructor requiring a plane and the list of vertices in plane coordinates.
        /// </summary>
        public LinearPath(Plane plane, IList<Point2D> points) : this(ToSpace(plane, points))
        {
        }

        /// <summary>
        /// Serialization constructor: the vertices are read back by <see cref="Entity"/>.
        /// </summary>
        public LinearPath(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            EdgeIndex = -1;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public LinearPath(LinearPath another) : base(another)
        {
            EdgeIndex = another.EdgeIndex;
            GlobalWidth = another.GlobalWidth;
        }

        private static Point3D[] ToArray(IList<Point3D> points)
        {
            Point3D[] result = new Point3D[points.Count];
            points.CopyTo(result, 0);
            return result;
        }

        private static Point3D[] ToSpace(Plane plane, IList<Point2D> points)
        {
            Point3D[] result = new Point3D[points.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = plane.PointAt(points[i].X, points[i].Y);
            return result;
        }

        /// <summary>
        /// The vertices; setting them asks for a regeneration and updates the bounding box.
        /// </summary>
        public override Point3D[] Vertices
        {
            get { return _vertices; }
            set { _vertices = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <inheritdoc/>
        public int EdgeIndex { get; set; }

        /// <inheritdoc/>
        public bool FromBooleanIntersection { get; set; }

        /// <inheritdoc/>
        public Point3D StartPoint
        {
            get { return _vertices[0]; }
        }

        /// <inheritdoc/>
        public Point3D EndPoint
        {
            get { return _vertices[_vertices.Length - 1]; }
        }

        /// <inheritdoc/>
        public Vector3D StartTangent
        {
            get { return SegmentDirection(0); }
        }

        /// <inheritdoc/>
        public Vector3D EndTangent
        {
            get { return SegmentDirection(_vertices.Length - 2); }
        }

        /// <inheritdoc/>
        public Interval Domain
        {
            get { return new Interval(0, Length()); }
        }

        /// <summary>
        /// True when the last vertex is the first one.
        /// </summary>
        public bool IsClosed
        {
            get { return _vertices.Length > 2 && Point3D.AreEqual(_vertices[0], _vertices[_vertices.Length - 1]); }
        }

        /// <summary>
        /// True when every vertex is the first one.
        /// </summary>
        public bool IsPoint
        {
            get { return Length() == 0; }
        }

        private Vector3D SegmentDirection(int i)
        {
            Vector3D dir = new Vector3D(_vertices[i], _vertices[i + 1]);
            dir.Normalize();
            return dir;
        }

        /// <summary>
        /// The index of the segment holding the parameter and the parameter left inside it.
        /// </summary>
        private int Locate(ref double t)
        {
            int last = _vertices.Length - 2;
            for (int i = 0; i < last; i++)
            {
                double len = Point3D.Distance(_vertices[i], _vertices[i + 1]);
                if (t <= len)
                    return i;
                t -= len;
            }
            return last;
        }

        /// <inheritdoc/>
        public double Length()
        {
            double len = 0;
            for (int i = 0; i < _vertices.Length - 1; i++)
                len += Point3D.Distance(_vertices[i], _vertices[i + 1]);
            return len;
        }

        /// <inheritdoc/>
        public Point3D PointAt(double t)
        {
            int i = Locate(ref t);
            double len = Point3D.Distance(_vertices[i], _vertices[i + 1]);
            double f = len > 0 ? t / len : 0;
            Point3D a = _vertices[i], b = _vertices[i + 1];
            return new Point3D(a.X + (b.X - a.X) * f, a.Y + (b.Y - a.Y) * f, a.Z + (b.Z - a.Z) * f);
        }

        /// <inheritdoc/>
        public Vector3D TangentAt(double t)
        {
            return SegmentDirection(Locate(ref t));
        }

        /// <inheritdoc/>
        public void Reverse()
        {
            Array.Reverse(_vertices);
            RegenMode = regenType.RegenAndCompile;
        }

        /// <inheritdoc/>
        public void ClosestPointTo(Point3D point, out double t)
        {
            t = 0;
            double best = double.MaxValue, start = 0;
            for (int i = 0; i < _vertices.Length - 1; i++)
            {
                Segment3D seg = new Segment3D(_vertices[i], _vertices[i + 1]);
                double len = seg.Length;
                double u = len > 0 ? Math.Max(0, Math.Min(1, seg.Project(point))) : 0;
                double dist = Point3D.DistanceSquared(point, seg.PointAt(u));
                if (dist < best)
                {
                    best = dist;
                    t = start + u * len;
                }
                start += len;
            }
        }

        /// <summary>
        /// Projects a point on the polyline: false when the closest point is a vertex the point
        /// is not square to, i.e. it lies outside every segment.
        /// </summary>
        public bool Project(Point3D point, out double t)
        {
            ClosestPointTo(point, out t);
            double rest = t;
            int i = Locate(ref rest);
            Segment3D seg = new Segment3D(_vertices[i], _vertices[i + 1]);
            double u = seg.Project(point);
            return u >= 0 && u <= 1;
        }

        /// <inheritdoc/>
        public bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0)
                return false;

            List<Point3D> points = new List<Point3D> { PointAt(t0) };
            double run = 0;
            for (int i = 1; i < _vertices.Length; i++)
            {
                run += Point3D.Distance(_vertices[i - 1], _vertices[i]);
                if (run > t0 && run < t1)
                    points.Add((Point3D)_vertices[i].Clone());
            }
            points.Add(PointAt(t1));

            LinearPath path = new LinearPath(points);
            path.CopyAttributes(this);
            sub = path;
            return true;
        }

        /// <inheritdoc/>
        public bool TrimAt(double t, bool flipSide)
        {
            double len = Length();
            if (t <= 0 || t >= len)
                return false;

            ICurve sub;
            SubCurve(flipSide ? t : 0, flipSide ? len : t, out sub);
            _vertices = ((LinearPath)sub)._vertices;
            UpdateBoundingBox();
            RegenMode = regenType.RegenAndCompile;
            return true;
        }

        /// <summary>
        /// Tells if the vertices lie in one plane, within tol, and gives it. Collinear vertices
        /// give no plane.
        /// </summary>
        public bool IsPlanar(double tol, out Plane plane)
        {
            plane = null;
            Point3D first = _vertices[0];
            Vector3D xAxis = null;
            for (int i = 1; i < _vertices.Length && plane == null; i++)
            {
                Vector3D v = new Vector3D(first, _vertices[i]);
                if (v.Length <= tol)
                    continue;

                if (xAxis == null)
                {
                    xAxis = v;
                    continue;
                }

                if (Vector3D.Cross(xAxis, v).Length > tol * v.Length)
                    plane = new Plane(first, xAxis, v);
            }

            return plane != null && IsInPlane(plane, tol);
        }

        /// <inheritdoc/>
        public bool IsInPlane(Plane plane, double tol)
        {
            foreach (Point3D p in _vertices)
            {
                if (Math.Abs(plane.DistanceTo(p)) > tol)
                    return false;
            }
            return true;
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
        /// Linear when every vertex lies within tol of the segment from the first to the last.
        /// </summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            line = new Segment3D(StartPoint, EndPoint);
            if (line.IsPoint)
                return false;

            foreach (Point3D p in _vertices)
            {
                if (Point3D.Distance(p, line.PointAt(line.ClosestPointTo(p))) > tol)
                    return false;
            }
            return true;
        }

        /// <inheritdoc/>
        public ICurve[] GetIndividualCurves()
        {
            return new ICurve[] { this };
        }

        /// <summary>
        /// One line per segment.
        /// </summary>
        public Line[] ConvertToLines()
        {
            Line[] lines = new Line[_vertices.Length - 1];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = new Line((Point3D)_vertices[i].Clone(), (Point3D)_vertices[i + 1].Clone());
                lines[i].CopyAttributes(this);
            }
            return lines;
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new LinearPath(this);
        }
    }
}
