#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Entities;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PointLineDistanceVisualConstraint : ValueVisualConstraint
	{

		public PointLineDistanceVisualConstraint(Viewport viewport, Dimension constraintDimension, PointLineDistanceConstraint pointLineDistanceConstraint) : base(viewport, constraintDimension, pointLineDistanceConstraint)
		{
		}
	}
}
#endif
