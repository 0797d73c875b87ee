using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A part of an ellipse, running counter-clockwise about the plane normal from the start
    /// parameter to the end parameter (eccentric angles, see <see cref="Ellipse"/>).
    /// </summary>
    [Serializable]
    public class EllipticalArc : Ellipse
    {
        private double startParam;
        private double endParam;

        /// <summary>
        /// Constructor requiring plane, centre, radii and the start and end parameters. An end
        /// smaller than the start is moved up by whole turns.
        /// </summary>
        public EllipticalArc(Plane plane, Point3D center, double radiusX, double radiusY, double start, double end) : base(plane, center, radiusX, radiusY)
        {
            SetDomain(start, end);
        }

        /// <summary>
        /// Constructor requiring plane, radii and the start and end parameters; the centre is the
        /// plane origin.
        /// </summary>
        public EllipticalArc(Plane plane, double radiusX, double radiusY, double start, double end) : this(plane, plane.Origin, radiusX, radiusY, start, end)
        {
        }

        /// <summary>
        /// Constructor requiring plane, centre, radii and the parameter swept from the plane X
        /// axis.
        /// </summary>
        public EllipticalArc(Plane plane, Point3D center, double radiusX, double radiusY, double sweep) : this(plane, center, radiusX, radiusY, 0, sweep)
        {
        }

        /// <summary>
        /// Constructor requiring plane, centre, radii and the start and end points; each point
        /// gives the parameter of the ellipse point in its direction from the centre.
        /// </summary>
        public EllipticalArc(Plane plane, Point3D center, double radiusX, double radiusY, Point3D start, Point3D end) : this(plane, center, radiusX, radiusY, start, end, false)
        {
        }

        /// <summary>
        /// Constructor requiring plane, centre, radii and the start and end points. With flip
        /// set, the arc runs clockwise from start to end: it is built on the reversed plane.
        /// </summary>
        public EllipticalArc(Plane plane, Point3D center, double radiusX, double radiusY, Point3D start, Point3D end, bool flip) : base(plane, center, radiusX, radiusY)
        {
            if (flip)
            {
                this.plane.AxisY = -this.plane.AxisY;
                this.plane.AxisZ = -this.plane.AxisZ;
            }

            double t0 = ParameterOf(start);
            double t1 = ParameterOf(end);
            SetDomain(t0, t1 <= t0 ? t1 + 2 * Math.PI : t1);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public EllipticalArc(EllipticalArc another) : base(another)
        {
            startParam = another.startParam;
            endParam = another.endParam;
        }

        internal void SetDomain(double start, double end)
        {
            startParam = start;
            while (end < start)
                end += 2 * Math.PI;
            endParam = end;
            UpdateBoundingBox();
        }

        /// <summary>
        /// The domain [start parameter, end parameter].
        /// </summary>
        public override Interval Domain
        {
            get { return new Interval(startParam, endParam); }
        }

        /// <summary>
        /// The angles the arc starts and ends at (its parameters, in radians).
        /// </summary>
        public Interval Angle
        {
            get { return new Interval(startParam, endParam); }
        }

        /// <summary>
        /// Closed only when it sweeps a full turn.
        /// </summary>
        public override bool IsClosed
        {
            get { return endParam - startParam >= 2 * Math.PI - 1e-12; }
        }

        /// <summary>
        /// Reverses the direction: the plane is flipped and the domain mirrored, so the old end
        /// point becomes the start point.
        /// </summary>
        public override void Reverse()
        {
            base.Reverse();
            double start = -endParam;
            endParam = -startParam;
            startParam = start;
        }

        /// <summary>
        /// Keeps the part before t, or after it when flipSide is true. Returns false when t is not
        /// strictly inside the domain.
        /// </summary>
        public override bool TrimAt(double t, bool flipSide)
        {
            if (t <= startParam || t >= endParam)
                return false;

            if (flipSide)
                startParam = t;
            else
                endParam = t;

            UpdateBoundingBox();
            RegenMode = regenType.RegenAndCompile;
            return true;
        }

        /// <inheritdoc/>
        public override object Clone()
        {
            return new EllipticalArc(this);
        }
    }
}
