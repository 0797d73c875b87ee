using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class CollinearConstraintSurrogate : ConstraintSurrogate
	{
		public CollinearConstraintSurrogate(CollinearConstraint constraint) : base(constraint) { }
	}
}
