using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class PointAtConstraintSurrogate : PointOnConstraintSurrogate
	{
		public PointAtConstraintSurrogate(PointAtConstraint constraint) : base(constraint) { }
	}
}
