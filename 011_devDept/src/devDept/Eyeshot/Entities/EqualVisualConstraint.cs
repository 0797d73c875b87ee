/*
 * Presents an EqualConstraint as a visual constraint; all of its behavior comes from the
 * VisualConstraint base.
 */
using devDept.Graphics;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	public class EqualVisualConstraint : VisualConstraint
  {
    /// <summary>
    /// Declares no extra state and passes every argument unchanged to the base constructor.
    /// </summary>
    internal EqualVisualConstraint(IViewportInternal parentViewport, IStackedLabel[] labels, EqualConstraint eqConstraint) : base(parentViewport, labels, eqConstraint) { }
  }
}
