/*
 * Pairs a solver PointOnConstraint with a viewport and stacked labels by deriving from
 * VisualConstraint, adding no members.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	/// <include file="PointOnVisualConstraint.xml" path='docs/class[@name="PointOnVisualConstraint"]/*' />
	public class PointOnVisualConstraint : VisualConstraint
	{
		#region Constructor

		/// <summary>
		/// Internal, so only this assembly creates instances; every argument passes unchanged to
		/// the base constructor.
		/// </summary>
		internal PointOnVisualConstraint(IViewportInternal vp, IStackedLabel[] labels, PointOnConstraint constraint) : base(vp, labels, constraint)
		{
		}

		#endregion
	}
}
