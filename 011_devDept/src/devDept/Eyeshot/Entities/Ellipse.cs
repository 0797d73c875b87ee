using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// An ellipse lying in a plane, centred on the plane origin, with its X radius along the
    /// plane X axis. The parameter is the eccentric angle t of the point
    /// centre + RadiusX cos(t) X + RadiusY sin(t) Y; the domain is [0, 2π].
    /// </summary>
    [Serializable]
    public class Ellipse : Entity, ICurve
    {
        /// <summary>
        /// Number of steps used to integrate the length and to start the search of the closest
        /// point.
        /// </summary>
        private const int Steps = 360;

        /// <summary>
        /// Plane of the ellipse; its origin is the centre.
        /// </summary>
        protected Plane plane;

        /// <summary>
        /// Radii along the plane X and Y axes.
        /// </summary>
        protected double radiusX, radiusY;

        /// <summary>
        /// Constructor requiring plane, centre and the two radii.
        /// </summary>
        public Ellipse(Plane plane, Point3D center, double radiusX, double radiusY) : base(entityNatureType.Wire)
        {
            this.plane = new Plane(center, plane.AxisX, plane.AxisY);
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            EdgeIndex = -1;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Constructor requiring plane, centre in plane coordinates and the two radii.
        /// </summary>
        public Ellipse(Plane plane, Point2D center, double radiusX, double radiusY) : this(plane, plane.PointAt(center.X, center.Y), radiusX, radiusY)
        {
        }

        /// <summary>
        /// Constructor requiring plane and the two radii; the centre is the plane origin.
        /// </summary>
        public Ellipse(Plane plane, double radiusX, double radiusY) : this(plane, plane.Origin, radiusX, radiusY)
        {
        }

        /// <summary>
        /// Constructor requiring centre coordinates and the two radii of an ellipse parallel to
        /// the XY plane.
        /// </summary>
        public Ellipse(double x, double y, double z, double radiusX, double radiusY) : this(Plane.XY, new Point3D(x, y, z), radiusX, radiusY)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public Ellipse(Ellipse another) : base(another)
        {
            plane = (Plane)another.plane.Clone();
            radiusX = another.radiusX;
            radiusY = another.radiusY;
            EdgeIndex = another.EdgeIndex;
        }

        /// <summary>The plane of the ellipse; its origin is the centre.</summary>
        public Plane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        /// <summary>The centre of the ellipse.</summary>
        public Point3D Center
        {
            get { return plane.Origin; }
        }

        /// <summary>The radius along the plane X axis.</summary>
        public double RadiusX
        {
            get { return radiusX; }
            set { radiusX = value; }
        }

        /// <summary>The radius along the plane Y axis.</summary>
        public double RadiusY
        {
            get { return radiusY; }
            set { radiusY = value; }
        }

        /// <inheritdoc/>
        public int EdgeIndex { get; set; }

        /// <summary>
        /// The parameter domain: [0, 2π] for a full ellipse.
        /// </summary>
        public virtual Interval Domain
        {
            get { return new Interval(0, 2 * Math.PI); }
        }

        /// <summary>An ellipse is closed.</summary>
        public virtual bool IsClosed
        {
            get { return true; }
        }

        /// <summary>
        /// True when both radii are zero.
        /// </summary>
        public bool IsPoint
        {
            get { return radiusX == 0 && radiusY == 0; }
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

        /// <summary>
        /// The parameter of the point of the ellipse at the angle of the given point around the
        /// centre, in [0, 2π).
        /// </summary>
        protected double ParameterOf(Point3D point)
        {
            Point2D p = plane.Project(point);
            double t = Math.Atan2(p.Y / radiusY, p.X / radiusX);
            return t < 0 ? t + 2 * Math.PI : t;
        }

        /// <summary>
        /// Brings a parameter into the domain by whole turns; returns false if no turn does.
        /// </summary>
        protected bool ToDomain(ref double t)
        {
            Interval domain = Domain;
            double turn = 2 * Math.PI;
            t += Math.Floor((domain.Low - t) / turn) * turn;
            if (t < domain.Low)
                t += turn;
            return t <= domain.High;
        }

        /// <inheritdoc/>
        public Point3D PointAt(double t)
        {
            return plane.PointAt(radiusX * Math.Cos(t), radiusY * Math.Sin(t));
        }

        private Vector3D Derivative(double t)
        {
            return -radiusX * Math.Sin(t) * plane.AxisX + radiusY * Math.Cos(t) * plane.AxisY;
        }

        /// <inheritdoc/>
        public Vector3D TangentAt(double t)
        {
            Vector3D d = Derivative(t);
            d.Normalize();
            return d;
        }

        /// <summary>
        /// The length over the domain, integrated with Simpson's rule.
        /// </summary>
        public double Length()
        {
            Interval d = Domain;
            double h = d.Length / Steps;
            double sum = Derivative(d.t0).Length + Derivative(d.t1).Length;
            for (int i = 1; i < Steps; i++)
                sum += (i % 2 == 1 ? 4 : 2) * Derivative(d.t0 + i * h).Length;
            return sum * h / 3;
        }

        /// <summary>
        /// Reverses the direction by flipping the plane Y axis and normal; for an arc the domain
        /// is mirrored accordingly.
        /// </summary>
        public virtual void Reverse()
        {
            plane.AxisY = -plane.AxisY;
            plane.AxisZ = -plane.AxisZ;
            RegenMode = regenType.RegenAndCompile;
        }

        /// <summary>
        /// Finds the parameter of the closest point: the best of evenly spaced samples over the
        /// domain, refined by a ternary search around it.
        /// </summary>
        public void ClosestPointTo(Point3D point, out double t)
        {
            Interval domain = Domain;
            double h = domain.Length / Steps;
            t = domain.t0;
            double best = double.MaxValue;
            for (int i = 0; i <= Steps; i++)
            {
                double d = Point3D.DistanceSquared(point, PointAt(domain.t0 + i * h));
                if (d < best)
                {
                    best = d;
                    t = domain.t0 + i * h;
                }
            }

            double lo = IsClosed ? t - h : Math.Max(domain.t0, t - h), hi = IsClosed ? t + h : Math.Min(domain.t1, t + h);
            for (int k = 0; k < 60; k++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (Point3D.DistanceSquared(point, PointAt(m1)) < Point3D.DistanceSquared(point, PointAt(m2)))
                    hi = m2;
                else
                    lo = m1;
            }

            t = (lo + hi) / 2;
            if (IsClosed)
                ToDomain(ref t);
        }

        /// <summary>
        /// Projects a point on the curve. Returns false when the closest point is an end of an
        /// arc that the point is not square to.
        /// </summary>
        public bool Project(Point3D point, out double t)
        {
            ClosestPointTo(point, out t);
            if (IsClosed)
                return true;

            Vector3D toPoint = new Vector3D(PointAt(t), point);
            return Math.Abs(Vector3D.Dot(toPoint, TangentAt(t))) <= 1e-9 * Math.Max(1, toPoint.Length);
        }

        /// <inheritdoc/>
        public bool SubCurve(double t0, double t1, out ICurve sub)
        {
            sub = null;
            if (t1 <= t0)
                return false;

            EllipticalArc arc = new EllipticalArc(plane, Center, radiusX, radiusY, t0, t1);
            arc.CopyAttributes(this);
            sub = arc;
            return true;
        }

        /// <summary>
        /// A full ellipse can't be trimmed in place; see <see cref="EllipticalArc"/>.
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
            for (int i = 0; i < 4; i++)
            {
                if (Math.Abs(plane.DistanceTo(PointAt(i * Math.PI / 2))) > tol)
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
        /// An elliptical arc is linear when no point of it, sampled along the domain, strays from
        /// the chord by more than tol; a full ellipse never is.
        /// </summary>
        public bool IsLinear(double tol, out Segment3D line)
        {
            line = new Segment3D(StartPoint, EndPoint);
            if (IsClosed || line.IsPoint)
                return false;

            Interval d = Domain;
            for (int i = 1; i < Steps; i++)
            {
                Point3D p = PointAt(d.ParameterAt((double)i / Steps));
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
        /// Transforms the plane; the radii follow the scale of the plane axes. Under a reflection
        /// the plane keeps the transformed Y axis (its normal turns over), so every parameter
        /// still gives the image of its old point.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            Point3D onX = plane.PointAt(radiusX, 0);
            Point3D onY = plane.PointAt(0, radiusY);
            plane.TransformBy(xform);
            if (xform.HasReflection)
            {
                plane.AxisY = -plane.AxisY;
                plane.AxisZ = -plane.AxisZ;
            }
            onX.TransformBy(xform);
            onY.TransformBy(xform);
            radiusX = Point3D.Distance(plane.Origin, onX);
            radiusY = Point3D.Distance(plane.Origin, onY);
            base.TransformBy(xform);
        }

        /// <summary>
        /// The exact box: the end points and, for each axis, the points where the curve turns
        /// back (at t = atan2(RadiusY Y_i, RadiusX X_i) and half a turn after) that lie in the
        /// domain.
        /// </summary>
        protected override bool ComputeBoundingBox(out Point3D min, out Point3D max)
        {
            Interval domain = Domain;
            var points = new System.Collections.Generic.List<Point3D> { PointAt(domain.t0), PointAt(domain.t1) };
            for (int i = 0; i < 3; i++)
            {
                double extreme = Math.Atan2(radiusY * plane.AxisY[i], radiusX * plane.AxisX[i]);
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
            return new Ellipse(this);
        }
    }
}
