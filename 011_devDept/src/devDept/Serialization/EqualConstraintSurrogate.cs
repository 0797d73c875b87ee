using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class EqualConstraintSurrogate : ValueConstraintSurrogate
	{
		public EqualConstraintSurrogate(EqualConstraint constraint) : base(constraint) { }
	}
}
