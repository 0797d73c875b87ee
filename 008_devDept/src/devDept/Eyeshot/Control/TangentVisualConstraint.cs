/*
 * Shows a tangent constraint on screen by passing the viewport, stacked labels and constraint
 * straight to the visual-constraint base class.
 */
using System.Diagnostics.CodeAnalysis;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;
using Point = devDept.Eyeshot.Entities.Point;

namespace devDept.Eyeshot.Control
{
	public class TangentVisualConstraint : VisualConstraint
	{
		/// <summary>
		/// Internal, so only this library creates instances; the base constructor does all setup.
		/// </summary>
		internal TangentVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, TangentConstraint tangentConstrain) : base(viewport, constraintLabels, tangentConstrain)
		{
		}
	}
}
