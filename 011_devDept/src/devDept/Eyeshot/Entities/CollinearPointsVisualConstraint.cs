/*
 * Wraps a solver CollinearPointsConstraint for display, building on HvVisualConstraint rather than
 * VisualConstraint directly.
 */
using netDxf.Tools;

namespace devDept.Eyeshot.Entities
{
    public class CollinearPointsVisualConstraint : HvVisualConstraint
    {
        /// <summary>
        /// The typed parameter means only a CollinearPointsConstraint is accepted, and it is handed
        /// to the base constructor unchanged.
        /// </summary>
        internal CollinearPointsVisualConstraint(IViewportInternal vp, IStackedLabel[] label, Geometry.ConstraintSolver.CollinearPointsConstraint constr) : 
            base(vp, label, constr)
        {
        }
    }
}
