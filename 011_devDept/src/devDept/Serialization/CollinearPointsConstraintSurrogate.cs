using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class CollinearPointsConstraintSurrogate : ConstraintSurrogate
	{
		public CollinearPointsConstraintSurrogate(CollinearPointsConstraint constraint) : base(constraint) { }
	}
}
