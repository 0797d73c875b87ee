/*
 * Constrains the radius of one sketch curve to a stored value. The constructor taking a curve
 * registers it as item 0, and the solver reads the constraint through Residuals. CloneForCurve
 * rebuilds the same constraint on another curve with the same value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Serialization;
using devDept.Geometry;

namespace devDept.Geometry.ConstraintSolver
{
	[System.Serializable()]
	public class RadiusConstraint : ValueConstraint
	{
		#region RadiusConstraint(RadiusConstraint another)
		protected RadiusConstraint(RadiusConstraint another)
			: base(another)
		{
		}
		#endregion

		#region RadiusConstraint(SketchInternal a)
		internal RadiusConstraint(SketchInternal a)
			: base(a)
		{
		}
		#endregion

		#region RadiusConstraint(SketchInternal a, SketchCurve b)
		internal RadiusConstraint(SketchInternal a, SketchCurve b)
			: base(a)
		{
			AddItem<SketchCurve>(b);

			InitValue();
		}
		#endregion

		#region protected RadiusConstraint(SerializationInfo info, StreamingContext context)
		protected RadiusConstraint(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		#region internal Exp CurveExpression()
		/// <summary>
		/// Reads the radius expression of item 0, the curve added by the two-argument constructor.
		/// </summary>
		internal Exp CurveExpression()
		{
			var entity = GetItem(0);

			return entity.GetRadiusExpression();
		}
		#endregion

		#region internal override IEnumerable<Exp> Residuals()
		internal override IEnumerable<Exp> Residuals()
		{
			// A single residual, radius minus target, which is zero when the constraint holds; for
			// example, radius 5 with value 3 gives 2.
			yield return CurveExpression() - value.GetExp();
		}
		#endregion

		#region private protected override Transformation ComputeTransformation()
		private protected override Transformation ComputeTransformation()
		{
			// Finds the curve's center relative to the sketch plane.
			var ctr = SketchPointVectors.Center(GetItem(0), SketchInternal.plane);

			// Combines the plane-to-world transform with a translation to that center.
			return VectorMath.PlaneToWorld(SketchInternal.plane) * new Translation(ctr.ToVector());
		}
		#endregion

		public override SketchItemSurrogate ConvertToSurrogate()
		{
			return new RadiusConstraintSurrogate(this);
		}
		public override object Clone()
		{
			return new RadiusConstraint(this);
		}

		#region internal override Constraint CloneForCurve(SketchCurve a, SketchCurve b = null)
		internal override Constraint CloneForCurve(SketchCurve a, SketchCurve b = null)
		{
			var result = new RadiusConstraint(SketchInternal, a);

			// The new constraint keeps the current value as shown to the user.
			result.SetValue(value.GetDisplayValue());

			return result;
		}
		#endregion
	}
}
