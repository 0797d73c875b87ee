using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	/// <summary>Also keeps the fixed coordinates.</summary>
	public class PointFixedConstraintSurrogate : ConstraintSurrogate
	{
		public double X, Y;

		public PointFixedConstraintSurrogate(PointFixedConstraint constraint) : base(constraint)
		{
			X = constraint.X.Evaluate();
			Y = constraint.YCoordinate.Evaluate();
		}
	}
}
