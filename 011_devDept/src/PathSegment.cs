using devDept.Eyeshot.Milling;
using devDept.Geometry;
using static devDept.Eyeshot.Entities.Toolpath;

/// <summary>
/// A lead (or ramp) placed on a pass: its motions moved from the lead's frame to where it meets the
/// pass, with the points to check against the part.
/// </summary>
internal class PathSegment
{
	/// <summary>
	/// The placed motions.
	/// </summary>
	public Motion[] jar;

	/// <summary>
	/// The placed points checked against the part: the lead's lollipop when it has one, else the
	/// points of its motions.
	/// </summary>
	public Point3D[] interPoints;

	/// <summary>
	/// Where the lead meets the pass.
	/// </summary>
	public Point3D origin;

	/// <summary>
	/// Places the lead at a vertex of the pass, turned along the pass (the way it runs from the
	/// vertex when forward, else the way it reaches it) and mirrored for conventional cuts.
	/// </summary>
	public PathSegment(LeadBase lead, ToolpathBase path, int index, bool forward, double feedRate, double plungeRate, cutDirectionType cutDirection)
		: this(lead, new MillingOrientationTransform(path, index, forward, cutDirection), feedRate, plungeRate)
	{
	}

	/// <summary>
	/// Places the lead by a transformation; moves going down get the plunge rate, the others the
	/// feed rate.
	/// </summary>
	public PathSegment(LeadBase lead, Transformation placement, double feedRate, double plungeRate)
	{
		Motion[] motions = lead.Motions ?? new Motion[0];
		jar = new Motion[motions.Length];
		System.Collections.Generic.List<Point3D> points = new System.Collections.Generic.List<Point3D>();
		for (int i = 0; i < motions.Length; i++)
		{
			Motion m = (Motion)motions[i].Clone();
			m.TransformBy(placement);
			m.FeedRate = m.EndPoint.Z < m.StartPoint.Z ? plungeRate : feedRate;
			jar[i] = m;
			points.AddRange(m.GetPoints(0));
		}

		if (lead.InterPoints != null)
		{
			interPoints = new Point3D[lead.InterPoints.Length];
			for (int i = 0; i < interPoints.Length; i++)
				interPoints[i] = placement * lead.InterPoints[i];
		}
		else
			interPoints = points.ToArray();

		origin = placement * Point3D.Origin;
	}
}
