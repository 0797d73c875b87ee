using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a visual concentric circles distance constraint.
	/// </summary>
	public class ConcentricCirclesDistanceVisualConstraint : ValueVisualConstraint
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConcentricCirclesDistanceVisualConstraint"/> class.
		/// </summary>
		/// <param name="viewport">Viewport</param>
		/// <param name="constraintDimension">Dimension entity</param>
		public ConcentricCirclesDistanceVisualConstraint(Viewport viewport, Dimension constraintDimension, ConcentricCirclesDistanceConstraint concentricCirclesDistanceConstraint) 
			: base(viewport, constraintDimension, concentricCirclesDistanceConstraint)
		{		
		}
	}
}
