using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class PointOnConstraintSurrogate : ValueConstraintSurrogate
	{
		public PointOnConstraintSurrogate(PointOnConstraint constraint) : base(constraint) { }
	}
}
