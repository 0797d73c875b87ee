/*
 * Gives a solver collinear-points constraint its on-screen form by passing it, together with its
 * viewport and labels, to HvVisualConstraint. The class adds nothing else.
 */
using System.Runtime.CompilerServices;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Represents a visual CollinearPoints constraint.
	/// </summary>
	public class CollinearPointsVisualConstraint : HvVisualConstraint
	{
		public CollinearPointsVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, CollinearPointsConstraint collinearPointsConstraint)
			: base(viewport, constraintLabels, collinearPointsConstraint)
		{
		}
	}
}
