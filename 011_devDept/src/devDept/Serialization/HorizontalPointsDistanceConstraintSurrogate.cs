namespace devDept.Serialization
{
	public class HorizontalPointsDistanceConstraintSurrogate : PointsDistanceConstraintSurrogate
	{
		#region Constructors

		public HorizontalPointsDistanceConstraintSurrogate(Geometry.ConstraintSolver.HorizontalPointsDistanceConstraint horizontalPointsDistance)
			: base(horizontalPointsDistance)
		{ }

		#endregion

		#region Methods

		protected override Geometry.ConstraintSolver.SketchItem ConvertToObject()
		{
			// Created with a null argument because every stored field is filled in afterwards by
			// CopyDataToObject.
			Geometry.ConstraintSolver.HorizontalPointsDistanceConstraint entity = new Geometry.ConstraintSolver.HorizontalPointsDistanceConstraint(null);
			CopyDataToObject(entity);

			return entity;
		}

		#endregion
	}
}
