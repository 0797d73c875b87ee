internal sealed class SegmentLine : BaseSegment {
	public SegmentLine(Coord3 start, Coord3 end, devDept.Geometry.Segment2D segment = null) : base(start, end, segment) {
		// Only segments whose two end points share the same X are accepted.
		if (start.X != end.X) { throw (new System.Exception(StringResolver.GetString(-436331984))); }
	}
	public SegmentLine(Node3 node) : base(node) { }
	public void AddToModel(devDept.Eyeshot.Model model, double size) { AddToModel(model.Entities, size); }
	/// <summary>
	/// The axis is drawn faint with alpha 50, and each edge is drawn at weight 2 in solid blue,
	/// including its Z coordinate.
	/// </summary>
	public void AddToModel(System.Collections.Generic.IList<devDept.Eyeshot.Entities.Entity> entities, double size) { var axisLine = new devDept.Eyeshot.Entities.Line(zur.X, zur.Y, zus.X, zus.Y); axisLine.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity; axisLine.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Blue); entities.Add(axisLine); devDept.Eyeshot.Entities.Line edgeLine; Coord3 from, to; foreach (var edge in zuu) { from = zuz(edge.jwf); to = zuz(edge.jwe); edgeLine = new devDept.Eyeshot.Entities.Line(from.X, from.Y, from.Z,  to.X, to.Y, to.Z); edgeLine.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity; edgeLine.LineWeight = 2; edgeLine.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity; edgeLine.Color = System.Drawing.Color.Blue; entities.Add(edgeLine); } }
}
