using devDept.Geometry.ConstraintSolver;

namespace devDept.Serialization
{
	public class RadiusConstraintSurrogate : ValueConstraintSurrogate
	{
		public RadiusConstraintSurrogate(RadiusConstraint constraint) : base(constraint) { }
	}

	public class DiameterConstraintSurrogate : RadiusConstraintSurrogate
	{
		public DiameterConstraintSurrogate(DiameterConstraint constraint) : base(constraint) { }
	}
}
