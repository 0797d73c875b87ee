/*
 * Defines an Entity2 entity that owns two preview entities, a background segment and a sign,
 * together with a start angle and a sweep angle. Prepare numbers both previews, stores their
 * indices in FirstIndex and SecondIndex, and adds them as children. WriteFlagEntry writes those
 * indices and the two angles. ProcessChildren reads them back from a split line in the same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class DimensionAnnotation : Entity2
{
	public int FirstIndex;
	public int SecondIndex;
	public double StartAngle;
	public double SweepAngle;
	private SegmentRecord backgroundPreview;
	private Entity2 signPreview;

	/// <summary>
	/// Defaults to a start of 0 and a sweep of 2π radians, which is one full turn.
	/// </summary>
	public DimensionAnnotation(SegmentRecord backgroundPreview, Entity2 signPreview, string layerName) : base(StringResources.GetString(923234295), false, layerName, Color.Black)
	{
		StartAngle = 0;
		SweepAngle = 2 * Math.PI;

		this.backgroundPreview = backgroundPreview;
		this.signPreview = signPreview;

		isFlagged = 120;
		label = StringResources.GetString(923233135);
	}
	public DimensionAnnotation(double startAngle, double sweepAngle, Vector3D direction, Point3D point, Entity2 signPreview, bool selectable, string layer, Color color) : base(StringResources.GetString(923234295), selectable, layer, color)
	{
		StartAngle = startAngle;
		SweepAngle = sweepAngle;
		// The background segment runs from point to point + direction.
		this.backgroundPreview = new SegmentRecord(point, point + direction, false, StringResources.GetString(923200425), Color.Black, false);
		this.signPreview = signPreview;

		isFlagged = 120;
		label = StringResources.GetString(923233135);
	}
	/// <summary>
	/// This form gets no previews and keeps default angles; ProcessChildren later sets the indices
	/// and angles from a line.
	/// </summary>
	public DimensionAnnotation(int backgroundPreviewIdx, int signPreviewIdx, int typeIdx, int oriIdx, bool selectable, bool random, int index) : base(backgroundPreviewIdx, signPreviewIdx, typeIdx, oriIdx, selectable, random, index)
	{
	}
	public override void ProcessChildren(string line, List<Entity2> previews)
	{
		string[] values = Entity2.SplitFields(line);
		// Fields 1 and 2 hold the child indices and fields 3 and 4 hold the angles, the same order
		// in which WriteFlagEntry appends them.
		FirstIndex = StringCodec.ParseLengthPrefix(values[1]);
		MarkHalfway(FirstIndex, previews);
		SecondIndex = StringCodec.ParseLengthPrefix(values[2]);
		MarkHalfway(SecondIndex, previews);
		StartAngle = devDept.Geometry.Utility.DoubleParse(values[3]);
		SweepAngle = devDept.Geometry.Utility.DoubleParse(values[4]);
	}

	public override void Prepare(ref int entityIndex, string str)
	{
		base.Prepare(ref entityIndex, str);

		backgroundPreview.Prepare(ref entityIndex, str);
		// FirstIndex takes the counter value left by the preview's own Prepare and before
		// AssignNumber, which works on the same ref counter; the sign preview gets SecondIndex the
		// same way.
		FirstIndex = entityIndex;
		backgroundPreview.AssignNumber(ref entityIndex);
		backgroundPreview.SetName(StringResources.GetString(923229361));
		children.Add(backgroundPreview);

		signPreview.Prepare(ref entityIndex, str);
		SecondIndex = entityIndex;
		signPreview.AssignNumber(ref entityIndex);
		signPreview.SetName(StringResources.GetString(923229361));
		children.Add(signPreview);
	}

	public override void WriteFlagEntry(Dictionary<string, int> layers)
	{
		base.WriteFlagEntry(layers);

		AppendNumber(FirstIndex, ',');
		AppendNumber(SecondIndex, ',');
		AppendFloat(StartAngle, ',');
		AppendFloat(SweepAngle, ';');
	}
}
