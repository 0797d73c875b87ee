using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class ConcentricCirclesDistanceConstraintSurrogate : ValueConstraintSurrogate
	{
		public ConcentricCirclesDistanceConstraintSurrogate(ConcentricCirclesDistanceConstraint constraint) : base(constraint) { }
	}
}
