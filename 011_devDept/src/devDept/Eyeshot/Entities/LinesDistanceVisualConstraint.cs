/*
 * Pairs a dimension entity in a viewport with a lines-distance constraint, handing everything to
 * the value-constraint base.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
    public class LinesDistanceVisualConstraint : ValueVisualConstraint
    {
        /// <summary>
        /// Internal, so only code inside this assembly can create instances.
        /// </summary>
        internal LinesDistanceVisualConstraint(IViewportInternal vp, Dimension entity, LinesDistanceConstraint referenceEntity)
            : base(vp, entity, referenceEntity)
        {
        }
    }
}
