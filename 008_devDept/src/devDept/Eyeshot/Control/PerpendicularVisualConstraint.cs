#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PerpendicularVisualConstraint : VisualConstraint
	{
		public PerpendicularVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, PerpendicularConstraint perpendicularConstraintConstrain) : base(viewport, constraintLabels, perpendicularConstraintConstrain)
		{
		}
	}
}
#endif
