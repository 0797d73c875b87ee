/*
 * Drives a sketch curve's diameter by reusing the radius constraint and yielding one solver
 * residual: twice the radius minus the target value.
 */
using System;
using System.Collections.Generic;
using devDept.Serialization;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver
{
	[Serializable]
	public class DiameterConstraint : RadiusConstraint
	{
		#region Constructors

		protected DiameterConstraint(DiameterConstraint another)
			: base(another)
		{
		}

		internal DiameterConstraint(Sketch p)
			: base(p)
		{
		}
		internal DiameterConstraint(Sketch p, SketchCurve c)
			: base(p, c)
		{
		}

		protected DiameterConstraint(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion

		internal override IEnumerable<Scalar> GetResiduals()
		{
			// Zero when the diameter matches the target, so radius 5 with value 10 gives 5*2-10 =
			// 0.
			yield return GetRadiusVector() * (Scalar)2d - (Scalar)valueParam;
		}

		public override SketchItemSurrogate ConvertToSurrogate()
		{
			return new DiameterConstraintSurrogate(this);
		}
		public override object Clone()
		{
			return new DiameterConstraint(this);
		}

		internal override Constraint CreateConstraint(SketchCurve a, SketchCurve b=null)
		{
			// Uses the same document and curve a only, ignoring b, and copies the current target
			// value.
			var res = new DiameterConstraint(GetDocument(), a);
			res.SetValue(valueParam.GetValue());
			return res;
		}
	}
}
