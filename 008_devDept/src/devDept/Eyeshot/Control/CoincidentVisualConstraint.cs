/*
 * Wraps a solver coincident constraint for display in a viewport and adds no members of its own,
 * so all of its behavior comes from VisualConstraint.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a visual Coincident constraint.
	/// </summary>
	public class CoincidentVisualConstraint : VisualConstraint
	{
		public CoincidentVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, devDept.Geometry.ConstraintSolver.Constraint gConstraint)
			: base(viewport, constraintLabels, gConstraint)
		{			
		}
	}
}
