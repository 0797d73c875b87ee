#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PointOnVisualConstraint : VisualConstraint
	{
		public PointOnVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, PointOnConstraint pointConstraintOnConstraint) : base(viewport, constraintLabels, pointConstraintOnConstraint)
		{
		}
	}
}
#endif
