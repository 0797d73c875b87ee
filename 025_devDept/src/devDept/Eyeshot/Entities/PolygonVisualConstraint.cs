/*
 * Pairs a solver PolygonConstraint with a viewport and stacked labels by deriving from
 * VisualConstraint, adding no members.
 */
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
	/// <include file="PolygonVisualConstraint.xml" path='docs/class[@name="PolygonVisualConstraint"]/*' />
	public class PolygonVisualConstraint : VisualConstraint
	{
		#region Constructor

		/// <summary>
		/// Internal, so only this assembly creates instances; the labels array and constraint pass
		/// unchanged to the base constructor.
		/// </summary>
		internal PolygonVisualConstraint(IViewportInternal vp, IStackedLabel[] labels, PolygonConstraint constraint) : base(vp, labels, constraint)
		{
		}
		#endregion  End of Constructor
	}
}
