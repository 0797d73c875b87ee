#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PointFixedVisualConstraint : VisualConstraint
	{
		public PointFixedVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, PointFixedConstraint pointFixedConstraint) : base(viewport, constraintLabels, pointFixedConstraint)
		{
		}

	}
}
#endif
