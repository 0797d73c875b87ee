#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PointAtVisualConstraint : PointOnVisualConstraint
	{
		public PointAtVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, PointAtConstraint pointConstraintAtConstraint) : base(viewport, constraintLabels, pointConstraintAtConstraint)
		{
		}
	}
}
#endif
