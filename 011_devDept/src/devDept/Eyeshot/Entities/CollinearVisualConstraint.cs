/*
 * Wraps a solver CollinearConstraint as a VisualConstraint, forwarding every constructor argument
 * to the base unchanged.
 */
using netDxf.Tools;

namespace devDept.Eyeshot.Entities
{
    public class CollinearVisualConstraint : VisualConstraint
    {
        /// <summary>
        /// Being internal, this constructor can only be called from code in the same assembly.
        /// </summary>
        internal CollinearVisualConstraint(IViewportInternal vp, IStackedLabel[] label, Geometry.ConstraintSolver.CollinearConstraint constr) :
            base(vp, label, constr)
        {
        }
    }
}
