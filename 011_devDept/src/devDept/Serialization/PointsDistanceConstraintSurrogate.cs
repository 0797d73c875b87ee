using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class PointsDistanceConstraintSurrogate : ValueConstraintSurrogate
	{
		public PointsDistanceConstraintSurrogate(PointsDistanceConstraint constraint) : base(constraint) { }
	}
}
