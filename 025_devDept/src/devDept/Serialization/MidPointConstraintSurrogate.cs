using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class MidPointConstraintSurrogate : PointAtConstraintSurrogate
	{
		public MidPointConstraintSurrogate(MidPointConstraint constraint) : base(constraint) { }
	}
}
