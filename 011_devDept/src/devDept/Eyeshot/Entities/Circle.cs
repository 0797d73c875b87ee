using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A circle lying in a plane. The parameter is the angle in radians measured from the plane
    /// X axis towards its Y axis; the domain of a full circle is [0, 2π].
    /// </summary>
    [Serializable]
    public class Circle : Entity, ICurve
    {
        /// <summary>
        /// Plane of the circle; its origin is the centre.
        /// </summary>
        protected Plane plane;

        /// <summary>
        /// Radius of the circle.
        /// </summary>
        protected double radius;

        /// <summary>
        /// Constructor requiring a plane, the centre (which becomes the plane origin) and the radius.
        /// </summary>
        public Circle(Plane plane, Point3D center, double radius) : base(entityNatureType.Wire)
        {
            this.plane = new Plane(center, plane.AxisX, plane.AxisY);
            this.radius = radius;
            EdgeIndex = -1;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring a plane and the radius; the centre is the plane origin.
        /// </summary>
        public Circle(Plane plane, double radius) : this(plane, plane.Origin, radius)
        {
        }

        /// <summary>
        /// Constructor requiring a plane, the centre in plane coordinates and the radius.
        /// </summary>
        public Circle(Plane plane, Point2D center, double radius) : this(plane, plane.PointAt(center.X, center.Y), radius)
        {
        }

        /// <summary>
        /// Constructor requiring the centre and the radius of a circle parallel to the XY plane.
        /// </summary>
        public Circle(Point3D center, double radius) : this(Plane.XY, center, radius)
        {
        }

        /// <summary>
        /// Constructor requiring the centre coordinates and the radius of a circle parallel to the
        /// XY plane.
        /// </summary>
        public Circle(double x, double y, double z, double radius) : this(Plane.XY, new Point3D(x, y, z), radius)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Circle(Circle another) : base(another)
        {
            plane = (Plane)another.plane.Clone();
            radius = another.radius;
            EdgeIndex = another.EdgeIndex;
        }

        /// <summary>
        /// The plane of the circle; its origin is the centre.
        /// </summary>
        public Plane Plane
        {
            get { return plane; }
            set { plane = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// The centre of the circle.
        /// </summary>
        public Point3D Center
        {
            get { return plane.Origin; }
            set { plane.Origin = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// The radius of the circle.
        /// </summary>
        public double Radius
        {
            get { return radius; }
            set { radius = value; UpdateBoundingBox(); RegenMode = regenType.RegenAndCompile; }
        }

        /// <summary>
        /// The diameter of the circle.
        /// </summary>
        public double Diameter
        {
            get { return 2 * radius; }
        }

        /// <inheritdoc/>
        public int EdgeIndex { get; set; }

        /// <summary>
        /// The angular domain: [0, 2π] for a circle.
        /// </summary>
        public virtual Interval Domain
        {
            get { return new Interval(0, 2 * Math.PI); }
        }

        /// <summary>
        /// A full circle is closed.
        /// </summary>
        public virtual bool IsClosed
        {
            get { return true; }
        }

        /// <summary>
        /// True when the radius is zero.
        /// </summary>
        public bool IsPoint
        {
            get { return radius == 0; }
        }

        /// <inheritdoc/>
        public Point3D StartPoint
        {
            get { return PointAt(Domain.t0); }
        }

        /// <inheritdoc/>
        public Point3D EndPoint
        {
            get { return PointAt(Domain.t1); }
        }

        /// <inheritdoc/>
        public Vector3D StartTangent
        {
            get { return TangentAt(Domain.t0); }
        }

        /// <inheritdoc/>
        public Vector3D EndTangent
        {
            get { return TangentAt(Domain.t1); }
        }

        /// <inheritdoc/>
        public double Length()
        {
            return radius * Domain.Length;
        }

        /// <summary>
        /// Points along the circle at even steps of at most about <paramref name="length"/>, both
        /// ends included; none for a length below 1e-12.
        /// </summary>
        public Point3D[] GetPointsByLength(double length)
        {
            if (length < 1e-12)
            {
                return new Point3D[0];
            }

            // Arc length grows evenly with the parameter, so even parameter steps give even
            // lengths. A ratio only a hair above a whole number is rounded down, so no sliver step
            // is added; a closed circle takes at least three steps.
            double ratio = Length() / length;
            int count = (int)Math.Ceiling(ratio);
            if (count > 1 && ratio - (count - 1) < 1e-9)
                count--;
            count = Math.Max(count, IsClosed ? 3 : 1);

            Point3D[] points = new Point3D[count + 1];
            for (int i = 0; i <= count; i++)
                points[i] = PointAt(Domain.Low + Domain.Length * i / count);

            return points;
        }

        /// <inheritdoc/>
        public Point3D PointAt(double t)
        {
            return plane.PointAt(radius * Math.Cos(t), radius * Math.Sin(t));
        }

        /// <inheritdoc/>
        public Vector3D TangentAt(double t)
        {
            Vector3D tangent = -Math.Sin(t) * plane.AxisX + Math.Cos(t) * plane.AxisY;
            tangent.Normalize();
            return tangent;
        }

        /// <summary>
        /// Angle of the projection of a point on the circle plane, in [0, 2π).
        /// </summary>
        protected double AngleOf(Point3D point)
        {
            Point2D p = plane.Project(point);
            double angle = Math.Atan2(p.Y, p.X);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// Brings an angle into the domain by whole turns; returns false if no turn does.
        /// </summary>
        protected bool ToDomain(ref double t)
        {
            Interval domain = Domain;
            double turn = 2 * Math.PI;
            double shifted = t + Math.Floor((domain.Low - t) / turn) * turn;
            if (shifted < domain.Low)
                shifted += turn;

            if (shifted > domain.High)
            {
                t = shifted;
                return false;
            }

            t = shifted;
            return true;
        }

        /// <summary>
        /// Reverses the direction by flipping the plane: the same points are run the other way.
        /// For an arc the domain is mirrored accordingly.
        /// </summary>
        public virtual void Reverse()
        {
            plane.AxisY = -plane.AxisY;
            plane.AxisZ = -plane.AxisZ;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Finds the parameter of the point closest to the given point; for an arc it is clamped
        /// to the nearer end when the point faces the missing part.
        /// </summary>
        public void ClosestPointTo(Point3D point, out double t)
        {
            if (!Project(point, out t))
            {
                Interval domain = Domain;
                t = Point3D.DistanceSquared(point, PointAt(domain.t0)) <= Point3D.DistanceSquared(point, PointAt(domain.t1)) ? domain.t0 : domain.t1;
            }
        }

        /// <summary>
        /// Projects a point on the circle: t is the angle of the point around the centre. Returns
        /// false if that angle is outside the domain.
        /// </summary>
        public bool Project(Point3D point, out double t)
        {
            t = AngleOf(point);
            return ToDomain(ref t);
        }

        /// <inheritdoc/>
        public bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0)
                return false;

            Arc arc = new Arc(plane, Center, radius, t0, t1);
            arc.CopyAttributes(this);
            sub = arc;
            return true;
        }

        /// <summary>
        /// A full circle can't be trimmed in place; see <see cref="Arc"/>.
        /// </summary>
        public virtual bool TrimAt(double t, bool flipSide)
        {
            return false;
        }

        /// <inheritdoc/>
        public bool IsPlanar(double tol, out Plane plane)
        {
            plane = (Plane)this.plane.Clone();
            return true;
        }

        /// <inheritdoc/>
        public bool IsInPlane(Plane plane, double tol)
        {
            if (Math.Abs(plane.DistanceTo(Center)) > tol)
                return false;

            // The farthest points from the other plane are where the circle meets the direction
            // of the other plane's normal projected on this one.
            double sin = Vector3D.Cross(plane.AxisZ, this.plane.AxisZ).Length;
            return radius * sin <= tol;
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
        /// An arc is linear when it strays from its chord by no more than tol; a full circle
        /// never is.
        /// </summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            line = new Segment3D(StartPoint, EndPoint);
            double sweep = Domain.Length;
            if (IsClosed || line.IsPoint)
                return false;

            // Farthest distance from the chord: the sagitta, or more than the radius past a half turn.
            double deviation = sweep <= Math.PI ? radius * (1 - Math.Cos(sweep / 2)) : radius;
            return deviation <= tol;
        }

        /// <inheritdoc/>
        public ICurve[] GetIndividualCurves()
        {
            return new ICurve[] { this };
        }

        /// <summary>
        /// Transforms plane and centre; the radius follows the scale of the plane X axis. Under a
        /// reflection the plane keeps the transformed Y axis (its normal turns over), so every
        /// parameter still gives the image of its old point.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            Point3D end = plane.PointAt(radius, 0);
            plane.TransformBy(xform);
            if (xform.HasReflection)
            {
                plane.AxisY = -plane.AxisY;
                plane.AxisZ = -plane.AxisZ;
            }
            end.TransformBy(xform);
            radius = Point3D.Distance(plane.Origin, end);
            base.TransformBy(xform);
        }

        /// <summary>
        /// The box of the circle or arc: its end points and, for each axis, the points where the
        /// curve turns back, when they lie in the domain.
        /// </summary>
        protected override bool ComputeBoundingBox(out Point3D min, out Point3D max)
        {
            Interval domain = Domain;
            var points = new System.Collections.Generic.List<Point3D> { PointAt(domain.t0), PointAt(domain.t1) };
            for (int i = 0; i < 3; i++)
            {
                double extreme = Math.Atan2(plane.AxisY[i], plane.AxisX[i]);
                for (int k = 0; k < 2; k++)
                {
                    double t = extreme + k * Math.PI;
                    if (ToDomain(ref t))
                        points.Add(PointAt(t));
                }
            }

            return ComputeBoundingBox(points, out min, out max);
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new Circle(this);
        }
    }
}
