namespace devDept.Serialization
{
	public class LengthConstraintSurrogate : PointsDistanceConstraintSurrogate
	{
		#region Constructors

		public LengthConstraintSurrogate(Geometry.ConstraintSolver.LengthConstraint length)
			: base(length)
		{ }

		#endregion

		#region Methods

		protected override Geometry.ConstraintSolver.SketchItem ConvertToObject()
		{
			// Created with a null argument because every stored field is filled in afterwards by
			// CopyDataToObject.
			Geometry.ConstraintSolver.LengthConstraint entity = new Geometry.ConstraintSolver.LengthConstraint(null);
			CopyDataToObject(entity);

			return entity;
		}

		#endregion
	}
}
