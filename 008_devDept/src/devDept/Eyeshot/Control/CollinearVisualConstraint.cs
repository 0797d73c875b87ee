/*
 * Shows a solver collinear constraint in a viewport. The constructor passes the viewport, labels
 * and constraint to VisualConstraint unchanged, and nothing else is added.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a visual Collinear constraint.
	/// </summary>
	public class CollinearVisualConstraint : VisualConstraint
	{
		public CollinearVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, CollinearConstraint collinearConstraint)
			: base(viewport, constraintLabels, collinearConstraint)
		{			
		}
	}
}
