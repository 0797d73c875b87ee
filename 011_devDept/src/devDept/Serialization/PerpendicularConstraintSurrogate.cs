using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class PerpendicularConstraintSurrogate : ConstraintSurrogate
	{
		public PerpendicularConstraintSurrogate(PerpendicularConstraint constraint) : base(constraint) { }
	}
}
