using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class CoincidentConstraintSurrogate : ConstraintSurrogate
	{
		public CoincidentConstraintSurrogate(CoincidentConstraint constraint) : base(constraint) { }
	}
}
