using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class ParallelConstraintSurrogate : ConstraintSurrogate
	{
		public ParallelConstraintSurrogate(ParallelConstraint constraint) : base(constraint) { }
	}
}
