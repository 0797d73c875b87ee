#nullable enable

using devDept.Geometry.ConstraintSolver;
using devDept.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace devDept.Geometry.ConstraintSolver
{
	#region RadiusConstraint

	/// <summary>
	/// Represents constraint about radius of an arc or circle
	/// </summary>
	/// <since>2023.2</since>
	[System.Serializable]
	public class RadiusConstraint : ValueConstraint
	{
		/// <summary>
		/// Copy constructor
		/// </summary>
		protected RadiusConstraint(RadiusConstraint another) : base(another)
		{}


		/// <summary>
		/// Creates a constraint with no curve; curve 0 must be added before the radius is read.
		/// </summary>
		internal RadiusConstraint(Sketch s) : base(s)
		{
		}

		internal RadiusConstraint(Sketch s, SketchCurve cr) : base(s)
		{
			// The curve must be added before SetCurrentValue, since the radius term is read from curve 0.
			AddEntity(cr);
			SetCurrentValue();
		}

		/// <summary>
		/// Used for serialization
		/// </summary>
		protected RadiusConstraint(SerializationInfo info, StreamingContext context) : base(info, context) { }

        internal Scalar GetRadiusVector()
	    {
            return GetEntity(0).GetRadiusTerm();
	    }

	    private ExpVector ExpV()
	    {
		    return CurveEvaluator.EndVectorInFrame(GetEntity(0), null);
	    }

        internal override System.Collections.Generic.IEnumerable<Scalar> GetResiduals()
        {
            // Residual is zero when the curve's radius term equals the constraint value, so the
            // solver drives the radius to the stored value.
            yield return GetRadiusVector() - valueParam.GetValue();
        }

        private protected override Transformation BuildTransformation()
        {
            // Places the annotation at the constant part of the curve expression, then applies the
            // transform built from the context's auxiliary data.
            return TransformationFactory.FromOrientation(GetDocument().AuxiliaryData) * new Translation(CurveEvaluator.EndVectorInFrame(GetEntity(0), GetDocument().AuxiliaryData).ToVector3D());
        }


		/// <summary>
		/// Converts the constraint to its serialization surrogate.
		/// </summary>
		/// <since>8.9</since>
		public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
		{
			return new RadiusConstraintSurrogate(this);
		}

		/// <summary>
		/// Returns a copy of the constraint.
		/// </summary>
		/// <returns></returns>
		/// <since>7.4</since>
		public override object Clone()
		{
			return new RadiusConstraint(this);
		}

		internal override Constraint CreateConstraint(SketchCurve a, SketchCurve? b = null)
		{
			var result = new RadiusConstraint(GetDocument(), a);
			// Copies the current value, so the new constraint on curve a keeps this constraint's
			// radius instead of taking a fresh one.
			result.SetValue(valueParam.GetValue());
			return result;
		}
	}

	#endregion

}
