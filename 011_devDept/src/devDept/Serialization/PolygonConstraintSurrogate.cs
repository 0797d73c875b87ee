using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class PolygonConstraintSurrogate : ConstraintSurrogate
	{
		public PolygonConstraintSurrogate(PolygonConstraint constraint) : base(constraint) { }
	}
}
