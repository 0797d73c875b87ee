using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class MidPointConstraintSurrogate : PointAtConstraintSurrogate
	{
		public MidPointConstraintSurrogate(MidPointConstraint constraint) : base(constraint) { }
	}

	public class ConcentricCirclesDistanceConstraintSurrogate : ValueConstraintSurrogate
	{
		public ConcentricCirclesDistanceConstraintSurrogate(ConcentricCirclesDistanceConstraint constraint) : base(constraint) { }
	}
}
