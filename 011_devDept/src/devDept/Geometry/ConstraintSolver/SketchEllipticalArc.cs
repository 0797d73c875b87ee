/*
 * Models an elliptical arc for the sketch constraint solver by adding start and end sketch points
 * to an inherited ellipse (center, radii and basis). The solver reads its unknowns from
 * EnumerateParams and its equations from EnumerateBasisValues, which add residuals that keep both
 * endpoints on the ellipse. After solving, ApplyToEntity copies the solved geometry onto the
 * linked Eyeshot entity, while ToEyeshotCurve builds a separate curve in the work plane. The
 * endpoints are written and read under matching keys in GetObjectData and the serialization
 * constructor, so the two must be changed together.
 */
using System;

namespace devDept.Geometry.ConstraintSolver
{
	[Serializable]
	public class SketchEllipticalArc : SketchEllipse, ISketchCurve
    {
		#region Constructors

        internal SketchEllipticalArc(Sketch problem) : base(problem)
        {
            StartSketchPoint = AddChild<SketchPoint>(new SketchPoint(problem));
            EndSketchPoint = AddChild<SketchPoint>(new SketchPoint(problem));
        }

        /// <summary>
        /// Both endpoints are new points placed at the given coordinates, while the center is the
        /// caller's point.
        /// </summary>
        internal SketchEllipticalArc(Sketch problem, SketchPoint center, Point2D start, Point2D end) : base(problem, center)
        {
            StartSketchPoint = AddChild<SketchPoint>(new SketchPoint(problem));
            EndSketchPoint = AddChild<SketchPoint>(new SketchPoint(problem));
            StartSketchPoint.SetPosition(start.X, start.Y);
            EndSketchPoint.SetPosition(end.X, end.Y);
        }

        /// <summary>
        /// The caller's start point goes to AddChild in place of a new point, so the arc starts at
        /// that existing point; only the end is created here.
        /// </summary>
        internal SketchEllipticalArc(Sketch problem, SketchPoint center, SketchPoint start, Point2D end) : base(problem, center)
        {
            StartSketchPoint = AddChild<SketchPoint>(start);
            EndSketchPoint = AddChild<SketchPoint>(new SketchPoint(problem));
            EndSketchPoint.SetPosition(end.X, end.Y);
        }

        /// <summary>
        /// The end point is the caller's, while the start is new and the inherited center point is
        /// only moved to the given coordinates.
        /// </summary>
        internal SketchEllipticalArc(Sketch problem, Point2D center, Point2D start, SketchPoint end) : base(problem)
        {
            StartSketchPoint = AddChild<SketchPoint>(new SketchPoint(problem));
            EndSketchPoint = AddChild<SketchPoint>(end);
            StartSketchPoint.SetPosition(start.X, start.Y);
            this.center.SetPosition(center.X, center.Y);
        }

        /// <summary>
        /// Endpoints are cloned, so the copy does not move when the original's endpoints are
        /// solved.
        /// </summary>
        protected SketchEllipticalArc(SketchEllipticalArc another) : base(another)
        {
            StartSketchPoint = AddChild<SketchPoint>((SketchPoint)another.StartSketchPoint.Clone());
            EndSketchPoint = AddChild<SketchPoint>((SketchPoint)another.EndSketchPoint.Clone());
        }

        /// <summary>
        /// Keys must match the ones written in GetObjectData.
        /// </summary>
        protected SketchEllipticalArc(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            StartSketchPoint = (SketchPoint)info.GetValue(StringResources.GetString(922894398), typeof(SketchPoint));
            EndSketchPoint = (SketchPoint)info.GetValue(StringResources.GetString(922894389), typeof(SketchPoint));
        }

		#endregion

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SketchPoint StartSketchPoint;

		public SketchPoint StartPoint { get {return StartSketchPoint;} }

        /// <summary>
        /// Assigns the field directly without AddChild, so the point is not registered as a child
        /// here.
        /// </summary>
        internal void SetStartSketchPoint(SketchPoint point)
        {
            StartSketchPoint = point;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SketchPoint EndSketchPoint;

		public SketchPoint EndPoint { get {return EndSketchPoint;} }

        internal void SetEndSketchPoint(SketchPoint point)
        {
            EndSketchPoint = point;
        }

        /// <summary>
        /// Unknowns the solver may vary: both radii, then every parameter of the orientation basis;
        /// endpoint and center parameters come from EnumeratePoints.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<Param> EnumerateParams() {

            yield return radiusX;
            yield return radiusY;

            foreach (Param param in basis.Params) {
                yield return param;
            }
        }

        /// <summary>
        /// After the basis equations, yields one residual per endpoint: the endpoint relative to
        /// the center, expressed in the local basis, put into x²/rx² + y²/ry² − 1, which is zero
        /// when the point lies on the ellipse. Example: rx = 2, ry = 1, local point (2, 0) gives
        /// 4/4 + 0 − 1 = 0; at (0, 2) it gives 0 + 4 − 1 = 3.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<Scalar> EnumerateBasisValues()
        {
            foreach (Scalar value in basis.Values)
            {
                yield return value;
            }

            ExpVector recentered = StartSketchPoint.ToExpVector() - Center.ToExpVector();
            ExpVector endRecentered = EndSketchPoint.ToExpVector() - Center.ToExpVector();
            recentered = basis.ToLocal(recentered);
            endRecentered = basis.ToLocal(endRecentered);

            yield return recentered.x * recentered.x / (radiusX.GetOwner() * radiusX.GetOwner()) + recentered.y * recentered.y / (radiusY.GetOwner() * radiusY.GetOwner()) - 1;
            yield return endRecentered.x * endRecentered.x / (radiusX.GetOwner() * radiusX.GetOwner()) + endRecentered.y * endRecentered.y / (radiusY.GetOwner() * radiusY.GetOwner()) - 1;
        }

        internal override System.Collections.Generic.IEnumerable<SketchPoint> EnumeratePoints() {
            yield return StartSketchPoint;
            yield return EndSketchPoint;
            yield return center;
        }

		/// <summary>
		/// Only the three points are checked; this override does not call the base degenerate
		/// check.
		/// </summary>
		internal override bool HasChanges() {
			return StartSketchPoint.HasChanges() || EndSketchPoint.HasChanges() || center.HasChanges();
		}

        /// <summary>
        /// Signed angle from the global X axis to the center-to-start vector.
        /// </summary>
        private Scalar GetStartAngle()
        {
            var center = this.center.ToExpVector();
            ExpVector start = StartSketchPoint.ToExpVector() - center;

            return VectorMath3.SignedAngle(new ExpVector(1, 0, 0), start, true);
        }

        /// <summary>
        /// Signed angle from the center-to-start vector to the center-to-end vector; coincident
        /// endpoints are treated as a closed ellipse and give 2π.
        /// </summary>
        internal Scalar SweepAngle()
        {
            if (!StartSketchPoint.IsCoincident(EndSketchPoint)) {
                var center = this.center.ToExpVector();
                ExpVector start = StartSketchPoint.ToExpVector() - center;
                ExpVector end = EndSketchPoint.ToExpVector() - center;

                return VectorMath3.SignedAngle(start, end, true);
            }

            return 2 * System.Math.PI;
        }

        /// <summary>
        /// Distance from center to start point only, which equals neither radius unless the start
        /// lies on that axis.
        /// </summary>
        internal Scalar GetRadius() {
            return (StartSketchPoint.ToExpVector() - center.ToExpVector()).Magnitude();
        }

        internal ExpVector GetCenterVector() {
            return this.center.ToExpVector();
        }

		public override object Clone() {
			return new SketchEllipticalArc(this);
		}

		public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate() {
            return new devDept.Serialization.SketchEllipticalArcSurrogate(this);
		}

		/// <summary>
		/// Builds a temporary arc from the current positions and copies its domain, plane and radii
		/// onto the existing entity, so the entity object itself is kept.
		/// </summary>
		internal override void ApplyToEntity() {

            var entity = (Eyeshot.Entities.EllipticalArc)GetEntity();

            Point3D startPoint = StartPoint.Position;
            Point3D endPoint = EndPoint.Position;
            Point3D centerPoint = Center.Position;
            var from = new Align3D(Plane.XY, GetDocument().WorkPlane);
            // If the entity's normal points opposite to the work plane normal (tolerance 0.01),
            // start and end are swapped and the arc is built reversed so the same span is covered.
            var isReversed = Vector3D.AreOpposite(entity.Plane.AxisZ, GetDocument().WorkPlane.AxisZ, 0.01);

            if (isReversed)
                Utility.Swap(ref startPoint, ref endPoint);

            // The ellipse plane is stored relative to XY and is mapped into the work plane by the
            // Align3D transform.
            var plane = Plane;
            plane.TransformBy(from);

            var eArc = new Eyeshot.Entities.EllipticalArc(plane, centerPoint, Math.Abs(RadiusX), Math.Abs(RadiusY), startPoint, endPoint, isReversed);

            // A domain shorter than 1e-12 is widened to Utility.DomainTolerance, so the entity
            // never receives a zero-length domain.
            if (eArc.Domain.Length < 1e-12)
                eArc.SetDomain(eArc.Domain.t0, eArc.Domain.t0 + Utility.DomainTolerance);

            entity.SetDomain(eArc.Domain.t0, eArc.Domain.t1);
            entity.Plane = plane;
            entity.RadiusX = eArc.RadiusX;
            entity.RadiusY = eArc.RadiusY;
		}

		internal override Eyeshot.Entities.ICurve ToEyeshotCurve() {

			// Built in the work plane with absolute radii, then turned about the work plane normal
			// through the center by the signed angle between the global X axis and the ellipse's X
			// axis.
			var eArc = new Eyeshot.Entities.EllipticalArc(GetDocument().WorkPlane, Center.Position, Math.Abs(RadiusX), Math.Abs(RadiusY), StartPoint.Position, EndPoint.Position, false);

            double angle = Vector2D.SignedAngleBetween(Vector2D.AxisX, Plane.AxisX);

            eArc.Rotate(angle, GetDocument().WorkPlane.AxisZ, Center.Position);

            return eArc;
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {

			base.GetObjectData(info, context);
            info.AddValue(StringResources.GetString(922894398), StartSketchPoint);
            info.AddValue(StringResources.GetString(922894389), EndSketchPoint);
		}
	}
}
