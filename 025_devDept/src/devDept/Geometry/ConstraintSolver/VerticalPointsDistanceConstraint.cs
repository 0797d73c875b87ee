using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
	/// <summary>
	/// Constraint on the vertical distance between two points.
	/// </summary>
	[Serializable]
	public class VerticalPointsDistanceConstraint : PointsDistanceConstraint
	{
		#region Constructors

		protected VerticalPointsDistanceConstraint(VerticalPointsDistanceConstraint another) : base(another)
		{
		}

		internal VerticalPointsDistanceConstraint(SketchInternal sketch) : base(sketch)
		{
		}

		internal VerticalPointsDistanceConstraint(SketchInternal sketch, SketchCurve curveA, SketchCurve curveB) : base(sketch)
		{
			AddCurve(curveA);
			AddCurve(curveB);

			// The value is initialised from both curves, so it must follow the AddCurve calls and
			// precede AddToSketch.
			InitValue();
			AddToSketch();
		}

		protected VerticalPointsDistanceConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion

		internal ExpVector FirstPointExpression()
		{
			return Support(0, SketchInternal.plane);
		}
		internal ExpVector SecondPointExpression()
		{
			return Support(1, SketchInternal.plane);
		}

		internal override IEnumerable<Exp> GetExpressions()
		{
			ExpVector vectorA = FirstPointExpression();
			ExpVector vectorB = SecondPointExpression();

			// Residual is zero when A.y minus B.y equals value, so the sign matters: value 5 means
			// A sits 5 units above B, and -5 puts it below.
			yield return Exp.From(vectorA.y - vectorB.y) - value;
		}
		private ExpVector Support(int i, IGeometryFrame plane)
		{
			// A line supplies both ends, so i selects the line's start or end; otherwise i selects
			// which of the two points to use. Any other pairing yields null.
			if (HasCurve<SketchLine>(1))
				return SketchPointVectors.GetConstraintExp(GetCurve<SketchLine>(0), i, plane);
			else if (HasCurve<SketchPoint>(2))
				return SketchPointVectors.GetConstraintExp(GetCurve<SketchPoint>(i), 0, plane);
			else
				return null;
		}
		private Vector3D SupportValue(int i, IGeometryFrame plane)
		{
			if (HasCurve<SketchLine>(1))
				return SketchPointVectors.GetConstraintValue(GetCurve<SketchLine>(0), i, plane);
			else if (HasCurve<SketchPoint>(2))
				return SketchPointVectors.GetConstraintValue(GetCurve<SketchPoint>(i), 0, plane);
			else
				return new Vector3D();
		}
		/// <summary>
		/// Affine transformation to be applied to graphics to represent the constraint.
		/// </summary>
		private protected override Transformation CreateTransformation()
		{
			// Passing a null frame here, unlike the expression path, gives the point values used
			// only to place the graphic.
			Vector3D pointA = SupportValue(0, null);
			Vector3D pointB = SupportValue(1, null);

			return GetTransformation(pointA, pointB, SketchInternal.plane);
		}
		public override SketchItemSurrogate ConvertToSurrogate()
		{
			return new VerticalPointsDistanceConstraintSurrogate((VerticalPointsDistanceConstraint)this);
		}
	}
}
