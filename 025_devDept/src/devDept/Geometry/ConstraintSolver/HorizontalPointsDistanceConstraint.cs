using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
	/// <summary>
	/// Constraint on the horizontal distance between two points.
	/// </summary>
	[Serializable]
	public class HorizontalPointsDistanceConstraint : PointsDistanceConstraint
	{
		#region Constructors

		protected HorizontalPointsDistanceConstraint(HorizontalPointsDistanceConstraint another) : base(another)
		{
		}

		internal HorizontalPointsDistanceConstraint(Sketch sketch) : base(sketch)
		{
		}

		internal HorizontalPointsDistanceConstraint(Sketch sketch, SketchCurve curveA, SketchCurve curveB) : base(sketch)
		{
			AddEntity(curveA);
			AddEntity(curveB);

			// The value is initialised from both curves, so it must follow the AddCurve calls and
			// precede AddToSketch.
			SetCurrentValue();
			SetDescription();
		}

		protected HorizontalPointsDistanceConstraint(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion

		internal ExpVector FirstPointExpression()
		{
			return Support(0, GetDocument().AuxiliaryData);
		}
		internal ExpVector SecondPointExpression()
		{
			return Support(1, GetDocument().AuxiliaryData);
		}

		internal override IEnumerable<Scalar> GetResiduals()
		{
			ExpVector vectorA = FirstPointExpression();
			ExpVector vectorB = SecondPointExpression();

			// Residual is zero when A.x minus B.x equals value, so the sign matters: value 5 means
			// A sits 5 units right of B, and -5 puts it left.
			yield return vectorA.x - vectorB.x - (Scalar)valueParam;
		}
		private ExpVector Support(int i, IVectorSet plane)
		{
			// A line supplies both ends, so i selects the line's start or end; otherwise i selects
			// which of the two points to use. Any other pairing yields null.
			if (Is<SketchLine>(1))
				return CurveEvaluator.VectorAtIndex(GetEntity<SketchLine>(0), i, plane);
			else if (Is<SketchPoint>(2))
				return CurveEvaluator.VectorAtIndex(GetEntity<SketchPoint>(i), 0, plane);
			else
				return null;
		}
		private Vector3D SupportValue(int i, IVectorSet plane)
		{
			if (Is<SketchLine>(1))
				return CurveEvaluator.PositionAtIndex(GetEntity<SketchLine>(0), i, plane);
			else if (Is<SketchPoint>(2))
				return CurveEvaluator.PositionAtIndex(GetEntity<SketchPoint>(i), 0, plane);
			else
				return new Vector3D();
		}
		/// <summary>
		/// Affine transformation to be applied to graphics to represent the constraint.
		/// </summary>
		private protected override Transformation BuildTransformation()
		{
			// Passing a null frame here, unlike the expression path, gives the point values used
			// only to place the graphic.
			Vector3D pointA = SupportValue(0, null);
			Vector3D pointB = SupportValue(1, null);

			return PointsTransformation(pointA, pointB, GetDocument().AuxiliaryData);
		}
		public override SketchItemSurrogate ConvertToSurrogate()
		{
			return new HorizontalPointsDistanceConstraintSurrogate((HorizontalPointsDistanceConstraint)this);
		}
	}
}
