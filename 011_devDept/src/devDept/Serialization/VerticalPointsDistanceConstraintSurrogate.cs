/*
 * Serialization surrogate for a vertical points-distance constraint, reusing the points-distance
 * surrogate's stored data and only choosing which constraint type to rebuild.
 */
namespace devDept.Serialization
{
	public class VerticalPointsDistanceConstraintSurrogate : PointsDistanceConstraintSurrogate
	{
		#region Constructors

		public VerticalPointsDistanceConstraintSurrogate(Geometry.ConstraintSolver.VerticalPointsDistanceConstraint verticalPointsDistance)
			: base(verticalPointsDistance)
		{ }

		#endregion

		#region Methods

		protected override Geometry.ConstraintSolver.SketchItem ConvertToObject()
		{
			// The constraint starts from a null argument; CopyDataToObject then fills it from the
			// surrogate's stored data.
			Geometry.ConstraintSolver.VerticalPointsDistanceConstraint entity = new Geometry.ConstraintSolver.VerticalPointsDistanceConstraint(null);
			CopyDataToObject(entity);

			return entity;
		}

		#endregion
	}
}
