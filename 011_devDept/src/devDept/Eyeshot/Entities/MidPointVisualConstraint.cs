/*
 * Gives a MidPointConstraint its visual form by deriving from PointAtVisualConstraint and adding
 * no behavior of its own.
 */
using devDept.Eyeshot.Constraints;
using devDept.Geometry.ConstraintSolver;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Defines a ConstraintVisual associated to a MidPointConstraint.
    /// </summary>
    public class MidPointVisualConstraint : PointAtVisualConstraint
    {
        /// <summary>
        /// Passes the parent, labels and constraint straight to the base constructor without
        /// setting up any further state.
        /// </summary>
        internal MidPointVisualConstraint(IViewportInternal parent, IStackedLabel[] labels, MidPointConstraint cnstr) : base(parent, labels, cnstr)
        {
        }
    }
}
