/*
 * Models an elliptical arc inside the constraint sketch. It extends the ellipse with start and end
 * sketch points, which are registered as children. The solver takes the two radii and the basis
 * parameters from EnumerateParams, and takes equations from EnumerateExps that keep each endpoint
 * on the ellipse. After solving, UpdateEllipticalEntity or ToEllipticalCurve turns the solved
 * positions back into an EllipticalArc. Serialization stores both endpoints next to the base
 * ellipse data.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Serialization;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
	[Serializable]
	public class SketchEllipticalArc : SketchEllipse, ISketchCurve
	{
		internal SketchPoint StartNode;
		internal SketchPoint EndNode;
		
		#region Constructors

		internal SketchEllipticalArc(SketchInternal pm)
			: base(pm)
		{ 
			StartNode = AddChild<SketchPoint>(new SketchPoint(pm));
			EndNode = AddChild<SketchPoint>(new SketchPoint(pm));
		}

		protected SketchEllipticalArc(SketchEllipticalArc another)
			: base(another)
		{
			StartNode = AddChild<SketchPoint>((SketchPoint)another.StartNode.Clone());
			EndNode = AddChild<SketchPoint>((SketchPoint)another.EndNode.Clone());
		}
	   
		internal SketchEllipticalArc(SketchInternal pm, SketchPoint center, Point2D ep0, Point2D ep1)
			: base(pm, center)
		{
			StartNode = AddChild<SketchPoint>(new SketchPoint(pm));
			EndNode = AddChild<SketchPoint>(new SketchPoint(pm));

			StartNode.SetPosition(ep0.X, ep0.Y);
			EndNode.SetPosition(ep1.X, ep1.Y);
		}

		/// <summary>
		/// The start point is an existing sketch point that is passed in, so the arc shares it with
		/// other sketch items. Only the end point is created here.
		/// </summary>
		internal SketchEllipticalArc(SketchInternal pm, SketchPoint center, SketchPoint p0, Point2D ep1)
			: base(pm, center)
		{
			StartNode = AddChild<SketchPoint>(p0);
			EndNode = AddChild<SketchPoint>(new SketchPoint(pm));

			EndNode.SetPosition(ep1.X, ep1.Y);
		}

		/// <summary>
		/// base(pm) supplies the center, which is then moved to the given coordinates. The end
		/// point is the shared sketch point passed in.
		/// </summary>
		internal SketchEllipticalArc(SketchInternal pm, Point2D center, Point2D ep0, SketchPoint p1)
			: base(pm)
		{
			StartNode = AddChild<SketchPoint>(new SketchPoint(pm));
			EndNode = AddChild<SketchPoint>(p1);

			StartNode.SetPosition(ep0.X, ep0.Y);
			c.SetPosition(center.X, center.Y);
		}

		protected SketchEllipticalArc(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			StartNode = (SketchPoint)info.GetValue(StringLookup.GetString(1159919309), typeof(SketchPoint));
			EndNode = (SketchPoint)info.GetValue(StringLookup.GetString(1159919302), typeof(SketchPoint));
		}

		#endregion

		#region Properties

		public SketchPoint StartPoint
		{
			get 
			{
				return StartNode;
			}
		}

		internal void SetStartPoint(SketchPoint value)
		{
			StartNode = value;
		}
		
		public SketchPoint EndPoint
		{
			get 
			{
				return EndNode;
			}
		}

		internal void SetEndPoint(SketchPoint value)
		{
			EndNode = value;
		}

		#endregion

		#region Methods

		internal override IEnumerable<Param> EnumerateParams()
		{
			yield return r0;
			yield return r1;
			foreach (var param in base.basis.GetParams())
				yield return param;
		}

		/// <summary>
		/// Yields the basis expressions first, then one residual per endpoint. Each residual is
		/// x²/r0² + y²/r1² − 1, which is zero only when that endpoint lies on the ellipse. For
		/// example, with r0 = 2, r1 = 1 and local point (2, 0): 4/4 + 0 − 1 = 0.
		/// </summary>
		internal override IEnumerable<Exp> EnumerateExps()
		{
			foreach (var exp in base.basis.GetExps())
				yield return exp;

			var p0Vector = StartNode.GetPosition() - Center.GetPosition();
			var p1Vector = EndNode.GetPosition() - Center.GetPosition();

			// Rewrites the world-space offsets in the ellipse's own basis, so that r0 and r1 apply
			// along its rotated axes.
			p0Vector = base.basis.From(p0Vector);
			p1Vector = base.basis.From(p1Vector);
			var exp1 = p0Vector.x * p0Vector.x / (r0.DoubleValue() * r0.DoubleValue()) +
				p0Vector.y * p0Vector.y / (r1.DoubleValue() * r1.DoubleValue()) - 1d;
			yield return exp1;
			var exp2 = p1Vector.x * p1Vector.x / (r0.DoubleValue() * r0.DoubleValue()) +
				p1Vector.y * p1Vector.y / (r1.DoubleValue() * r1.DoubleValue()) - 1d;
			yield return exp2;
		}

		internal override IEnumerable<SketchPoint> EnumerateControlPoints()
		{
			yield return StartNode;
			yield return EndNode;
			yield return c;
		}

		internal override bool ContainsFreePoint()
		{
			// The arc has a free point if any one of its three control points does.
			return StartNode.ContainsFreePoint() || EndNode.ContainsFreePoint() || c.ContainsFreePoint();
		}

		private Exp StartAngle()
		{
			var startVec = StartNode.GetPosition() - c.GetPosition();
			// The start angle is measured from the world X axis, not from the ellipse's own axis.
			Exp startAngle = ConstraintExpressions.AngleBetween(new ExpVector(1d, 0d, 0d), startVec, true);

			return startAngle;
		}

		internal Exp GetSweepAngle()
		{
			// Coincident endpoints give a full turn of 2π rather than a zero angle.
			if (!StartNode.CoincidentTo(EndNode))
			{
				var pos0 = StartNode.GetPosition() - c.GetPosition();
				var pos1 = EndNode.GetPosition() - c.GetPosition();
				Exp angle = ConstraintExpressions.AngleBetween(pos0, pos1, true);
				return angle;
			}
			
			return Math.PI * 2d;
		}

		internal Exp GetStartRadius()
		{
			var vector = StartNode.GetPosition() - c.GetPosition();
			// This is the straight distance from the center to the start point, not a semi-axis
			// length.
			return vector.Length();
		}

		internal ExpVector GetCenterVector()
		{
			return c.GetPosition();
		}

		public override object Clone()
		{
			return new SketchEllipticalArc(this);
		}

		public override SketchItemSurrogate ConvertToSurrogate()
		{
			return new SketchEllipticalArcSurrogate(this);
		}

		internal override void UpdateEllipticalEntity()
		{
			var ee = (EllipticalArc)GetRefEntity();
			var plX = Plane;

			var sp = StartPoint.Position;
			var ep = EndPoint.Position;
			var ctr = Center.Position;
			
			var align = new Align3D(Plane.XY, SketchInternal.Plane);

			// The normals count as opposite when they are within a 0.01 tolerance. In that case
			// the endpoints are swapped and the flag is passed on, so the rebuilt arc keeps the
			// sketch's direction.
			var opposite = Vector3D.AreOpposite(ee.Plane.AxisZ, SketchInternal.Plane.AxisZ, 0.01);

			if (opposite)
				Utility.Swap(ref sp, ref ep);

			// Moves the ellipse plane from XY into the sketch plane's frame before the arc is
			// rebuilt.
			plX.TransformBy(align);
			
			var arc = new EllipticalArc(plX, ctr, Math.Abs(RadiusX), Math.Abs(RadiusY), sp, ep, opposite);
			if (arc.Domain.Length < 1e-12) arc.Domain = new Interval(arc.Domain.t0, arc.Domain.t0 + Utility.CosineTolerance); // When start and end points are the same.
			ee.Domain = arc.Domain;
			ee.Plane = plX;
			ee.RadiusX = arc.RadiusX;
			ee.RadiusY = arc.RadiusY;
		}

		internal override ICurve ToEllipticalCurve()
		{
			EllipticalArc ee = new EllipticalArc(SketchInternal.Plane, Center.Position, Math.Abs(RadiusX), Math.Abs(RadiusY), StartPoint.Position, EndPoint.Position, false);
			// The arc is first built with the sketch plane's axes. It is then rotated about the
			// sketch normal, through the center, by the angle of the ellipse's X axis, so the
			// semi-axes line up.
			double angle = Vector2D.SignedAngleBetween(Vector2D.AxisX, Plane.AxisX);
			ee.Rotate(angle, SketchInternal.Plane.AxisZ, Center.Position);
			return ee;
		}
		
		/// <summary>
		/// These keys must match the ones read in the serialization constructor.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue(StringLookup.GetString(1159919309), StartNode);
			info.AddValue(StringLookup.GetString(1159919302), EndNode);
		}

		#endregion
	}
}
