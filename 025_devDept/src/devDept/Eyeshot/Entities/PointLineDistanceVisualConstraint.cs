/*
 * Pairs a solver PointLineDistanceConstraint with a viewport and a Dimension by deriving from
 * ValueVisualConstraint, adding no members.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	/// <include file="PointLineDistanceVisualConstraint.xml" path='docs/class[@name="PointLineDistanceVisualConstraint"]/*' />
	public class PointLineDistanceVisualConstraint : ValueVisualConstraint
	{
		#region Constructor

		/// <summary>
		/// Internal, so only this assembly creates instances; the Dimension and constraint pass
		/// unchanged to the base constructor.
		/// </summary>
		internal PointLineDistanceVisualConstraint(IViewportInternal vp, Dimension dim, PointLineDistanceConstraint constraint) : base(vp, dim, constraint)
		{
		}

		#endregion
	}
}
