/*
 * Adds no behaviour to VisualConstraint: its internal constructor passes the viewport, labels and
 * solver constraint straight to the base class.
 */
namespace devDept.Eyeshot.Entities
{
    public class CoincidentVisualConstraint : VisualConstraint
    {
        internal CoincidentVisualConstraint(IViewportInternal vp, IStackedLabel[] label, Geometry.ConstraintSolver.Constraint constr) :
            base(vp, label, constr)
        {
        }
    }
}
