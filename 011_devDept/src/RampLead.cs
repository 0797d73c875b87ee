/*
 * Lead segment for a Ramp built on PathSegment: one constructor forwards the arc settings
 * unchanged, and the other wraps the lead pass and cut direction in a MillingOrientationTransform.
 */
using devDept.Eyeshot.Milling;

internal sealed class RampLead : PathSegment
{
	public RampLead(Ramp entity, ToolpathBase root, int iterationsPerArc, bool clockWise, double startAngle, double endAngle, cutDirectionType type) : base(entity, root, iterationsPerArc, clockWise, startAngle, endAngle, type) { }

	public RampLead(Ramp entity, LeadPass pass, double startAngle, double endAngle, cutDirectionType type) : base(entity, new MillingOrientationTransform(pass, type), startAngle, endAngle) { }
}
