/*
 * Pairs a solver PointsDistanceConstraint with a viewport and a Dimension by deriving from
 * ValueVisualConstraint, adding no members.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	/// <include file="PointsDistanceVisualConstraint.xml" path='docs/class[@name="PointsDistanceVisualConstraint"]/*' />
	public class PointsDistanceVisualConstraint : ValueVisualConstraint
	{
		#region Constructor

		/// <summary>
		/// Internal, so only this assembly creates instances; the Dimension and constraint pass
		/// unchanged to the base constructor.
		/// </summary>
		internal PointsDistanceVisualConstraint(IViewportInternal vp, Dimension dim, PointsDistanceConstraint constraint) : base(vp, dim, constraint)
		{
		}

		#endregion End of Constructor
	}
}
