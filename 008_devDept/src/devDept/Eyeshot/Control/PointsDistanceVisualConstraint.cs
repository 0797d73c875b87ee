#if (RHINO || INVENTOR_DLL || TRUEPATH_DLL || DORVIRIA || MICROSTATION)
#else
using devDept.Eyeshot.Entities;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
	public class PointsDistanceVisualConstraint : ValueVisualConstraint
	{

		public PointsDistanceVisualConstraint(Viewport viewport, Dimension constraintDimension, PointsDistanceConstraint pointsDistanceConstraint): base(viewport, constraintDimension, pointsDistanceConstraint)
		{
		}
	}
}
#endif
