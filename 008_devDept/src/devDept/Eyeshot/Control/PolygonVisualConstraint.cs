#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PolygonVisualConstraint : VisualConstraint
	{
		public PolygonVisualConstraint(Viewport viewport, StackedLabel[] constraintLabels, PolygonConstraint polygonConstraint) : base(viewport, constraintLabels, polygonConstraint)
		{
		}
	}
}
#endif
