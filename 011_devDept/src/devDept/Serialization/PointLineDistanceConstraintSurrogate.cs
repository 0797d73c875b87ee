using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class PointLineDistanceConstraintSurrogate : ValueConstraintSurrogate
	{
		public PointLineDistanceConstraintSurrogate(PointLineDistanceConstraint constraint) : base(constraint) { }
	}
}
