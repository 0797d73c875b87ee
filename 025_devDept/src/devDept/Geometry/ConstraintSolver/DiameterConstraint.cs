/*
 * Constrains a sketch circle so that twice the quantity from the inherited CurveExpression equals
 * the constraint's Value. All curve handling and serialization come from RadiusConstraint, and
 * this class changes only the residual, the surrogate type and how copies are made. The solver
 * drives each residual from Residuals toward zero.
 */
using devDept.Geometry.ConstraintSolver.Manipulator;
using devDept.Geometry.ConstraintSolver.Multivariate;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace devDept.Geometry.ConstraintSolver {
    [Serializable()]
    public class DiameterConstraint : RadiusConstraint {
        #region PRIVATE FIELDS

        #endregion

        #region CONSTRUCTORS

        #region COPY CONSTRUCTOR

        /// <summary>
        /// Copy Constructor.        
        /// </summary>
        protected DiameterConstraint(DiameterConstraint another) : base(another) {
        }

        #endregion

        internal DiameterConstraint(SketchInternal sketch): base(sketch) {
        }

		internal DiameterConstraint(SketchInternal sketch, SketchCurve circle)
            : base(sketch, circle) {
		}

		#region SERIALIZATION

		/// <summary>
		/// Initializes a new instance of the Constraint class with serialized data.
		/// Deserialization constructor.
		/// </summary>
		protected DiameterConstraint(SerializationInfo info, StreamingContext context)
				: base(info, context) {
		}

		#endregion

		#endregion

		#region INTERNAL METHODS

		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
		internal override IEnumerable<Exp> Residuals() {			
			// The solver pushes this expression to zero, so CurveExpression ends up at Value / 2.
			// For example, a Value of 10 drives it to 5.
			yield return (CurveExpression() * 2) - this.Value;
		}
		#endregion

		#region METHODS

		/// <summary>
		/// Converts the Constraint instance to its serialization surrogate.
		/// </summary>
		public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate() {
			return new Serialization.DiameterConstraintSurrogate(this);
		}

		public override object Clone() {
			return new DiameterConstraint(this);
		}

		internal override Constraint CloneForCurve(SketchCurve c, SketchCurve c2 = null) {
			var constraint = new DiameterConstraint(SketchInternal, c);
			// The copy gets this constraint's current solved number, not its symbolic Value, so
			// the new curve starts with the same diameter.
			constraint.SetValue(Value.Solution);			
			return constraint;
		}

		#endregion
	}
}
