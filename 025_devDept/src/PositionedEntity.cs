/*
 * An element that places another element, source, at a 3D point; it saves the reference id of that
 * element followed by the point's coordinates.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

/// <summary>
/// Element that places another element at a position.
/// </summary>
internal sealed class PositionedEntity : Element4
{
	public int ReferenceId;
	public Point3D Position;
	private Element4 source;

	public PositionedEntity(Element4 source, Point3D position, string name)
		: base(StringLookup.GetString(1159777672), false, name, Color.Black)
	{
		this.source = source;
		Position = position;
		EntityCode = 122;
		EntityName = StringLookup.GetString(1159810242);
	}

	public PositionedEntity(Element4 source, Point3D position, bool visible, string name, Color color)
		: base(StringLookup.GetString(1159777672), visible, name, color)
	{
		this.source = source;
		Position = position;
		EntityCode = 122;
		EntityName = StringLookup.GetString(1159810242);
	}

	/// <summary>
	/// This constructor leaves source and Position unset, and ReadData fills Position and the
	/// reference later.
	/// </summary>
	public PositionedEntity(int id, int layer, int color, int lineType, bool visible, bool locked, int flags)
		: base(id, layer, color, lineType, visible, locked, flags)
	{
	}

	public override void WriteData(Dictionary<string, int> indices)
	{
		base.WriteData(indices);
		WriteInt(ReferenceId, ',');
		WriteDouble(Position.X, ',');
		WriteDouble(Position.Y, ',');
		WriteDouble(Position.Z, ';');
	}

	public override void ReadData(string data, List<Element4> elements)
	{
		// Fields 1 to 4 hold the reference id and the X, Y and Z coordinates, in the order
		// WriteData writes them.
		string[] fields = Element4.SplitFields(data);
		ReferenceId = TextCodec.ParseLengthValue(fields[1]);
		ResolveReference(ReferenceId, elements);
		Position = new Point3D(Utility.DoubleParse(fields[2]), Utility.DoubleParse(fields[3]), Utility.DoubleParse(fields[4]));
	}

	public override void ParseChildren(ref int index, string text)
	{
		base.ParseChildren(ref index, text);
		source.ParseChildren(ref index, text);
		// ReferenceId takes index after source has parsed its children and before
		// source.AssignIndex runs; source is then labelled and added as a child of this element.
		ReferenceId = index;
		source.AssignIndex(ref index);
		source.SetLabel(StringLookup.GetString(1159797321));
		Children.Add(source);
	}
}
