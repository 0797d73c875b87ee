/*
 * Pairs a solver PointFixedConstraint with a viewport and stacked labels by deriving from
 * VisualConstraint, adding no members.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	/// <include file="PointFixedVisualConstraint.xml" path='docs/class[@name="PointFixedVisualConstraint"]/*' />
	public class PointFixedVisualConstraint : VisualConstraint
	{
		#region Constructor

		/// <summary>
		/// Internal, so only this assembly creates instances; every argument passes unchanged to
		/// the base constructor.
		/// </summary>
		internal PointFixedVisualConstraint(IViewportInternal vp, IStackedLabel[] labels, PointFixedConstraint constraint) : base(vp, labels, constraint)
		{
		}

		#endregion
	}
}
