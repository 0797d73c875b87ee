using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A single point of the scene, drawn as a dot of the given size. It also stands for a curve
    /// shrunk to a point (a contour's degenerate end), whose domain is [0, 0].
    /// </summary>
    [Serializable]
    public partial class Point : Entity, ICurve
    {
        /// <summary>
        /// Constructor requiring the position. The point is used as it is, not copied.
        /// </summary>
        public Point(Point3D position) : base(entityNatureType.Point)
        {
            _vertices = new Point3D[] { position };
            EdgeIndex = -1;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring the position and the size of the dot in pixels.
        /// </summary>
        public Point(Point3D position, float size) : this(position)
        {
            Size = size;
        }

        /// <summary>
        /// Constructor requiring the coordinates.
        /// </summary>
        public Point(double x, double y, double z) : this(new Point3D(x, y, z))
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Point(Point another) : base(another)
        {
            Size = another.Size;
            EdgeIndex = another.EdgeIndex;
        }

        /// <summary>
        /// Deserialization constructor: the vertices and the other entity data are read by Entity's.
        /// </summary>
        protected Point(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Where the point is.
        /// </summary>
        public Point3D Position
        {
            get { return _vertices[0]; }
            set { _vertices[0] = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// Size of the dot in pixels; 0 draws it at the size the scene sets for points.
        /// </summary>
        public float Size { get; set; }

        #region ICurve

        /// <inheritdoc/>
        public int EdgeIndex { get; set; }

        /// <inheritdoc/>
        public bool FromBooleanIntersection { get; set; }

        /// <summary>The position.</summary>
        public Point3D StartPoint
        {
            get { return _vertices[0]; }
        }

        /// <summary>The position.</summary>
        public Point3D EndPoint
        {
            get { return _vertices[0]; }
        }

        /// <summary>A point has no direction: the zero vector.</summary>
        public Vector3D StartTangent
        {
            get { return new Vector3D(); }
        }

        /// <summary>A point has no direction: the zero vector.</summary>
        public Vector3D EndTangent
        {
            get { return new Vector3D(); }
        }

        /// <summary>The one-value domain [0, 0].</summary>
        public Interval Domain
        {
            get { return new Interval(0, 0); }
        }

        /// <summary>A point is not a closed curve.</summary>
        public bool IsClosed
        {
            get { return false; }
        }

        /// <summary>Always true.</summary>
        public bool IsPoint
        {
            get { return true; }
        }

        /// <summary>Zero.</summary>
        public double Length()
        {
            return 0;
        }

        /// <summary>The position, whatever the parameter.</summary>
        public Point3D PointAt(double t)
        {
            return new Point3D(_vertices[0]);
        }

        /// <summary>The zero vector.</summary>
        public Vector3D TangentAt(double t)
        {
            return new Vector3D();
        }

        /// <summary>Nothing to reverse.</summary>
        public void Reverse()
        {
        }

        /// <summary>The only parameter, 0.</summary>
        public void ClosestPointTo(Point3D point, out double t)
        {
            t = 0;
        }

        /// <summary>The only parameter, 0; true when the point is the position itself.</summary>
        public bool Project(Point3D point, out double t)
        {
            t = 0;
            return Point3D.AreEqual(point, _vertices[0]);
        }

        /// <summary>A point has no part to take.</summary>
        public bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            return false;
        }

        /// <summary>A point can't be trimmed.</summary>
        public bool TrimAt(double t, bool flipSide)
        {
            return false;
        }

        /// <summary>The plane through the point parallel to XY.</summary>
        public bool IsPlanar(double tol, out Plane plane)
        {
            plane = new Plane(_vertices[0], Vector3D.AxisX, Vector3D.AxisY);
            return true;
        }

        /// <inheritdoc/>
        public bool IsInPlane(Plane plane, double tol)
        {
            return Math.Abs(plane.DistanceTo(_vertices[0])) <= tol;
        }

        /// <summary>A point is no segment.</summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            line = new Segment3D(_vertices[0], _vertices[0]);
            return false;
        }

        /// <summary>A point can't be split.</summary>
        public bool SplitBy(Point3D point, out ICurve lower, out ICurve upper)
        {
            lower = upper = null;
            return false;
        }

        /// <inheritdoc/>
        public ICurve[] GetIndividualCurves()
        {
            return new ICurve[] { this };
        }

        #endregion

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Point(this);
        }
    }
}
