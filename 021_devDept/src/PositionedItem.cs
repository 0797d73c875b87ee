/*
 * Places a content element at a 3D point. The item writes its content index and coordinates as
 * parameters and reads them back from a delimited field list, and Resolve numbers the content and
 * adds it as a child.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class PositionedItem : ElementBase2
{
	public int ItemIndex;

	public Point3D Position;

	private ElementBase2 content;

	public PositionedItem(ElementBase2 content, Point3D position, string layerName)
		: base(StringResolver.Lookup(966157161), false, layerName, Color.Black)
	{
		this.content = content;
		this.Position = position;
		// Both placement constructors set the same type code and label; the seven-integer
		// constructor leaves both to the base.
		this.EntityType = 122;
		this.EntityLabel = StringResolver.Lookup(965893645);
	}

	public PositionedItem(ElementBase2 content, Point3D position, bool selected, string layerName, Color color)
		: base(StringResolver.Lookup(966157161), selected, layerName, color)
	{
		this.content = content;
		this.Position = position;
		this.EntityType = 122;
		this.EntityLabel = StringResolver.Lookup(965893645);
	}

	public PositionedItem(int first, int second, int third, int fourth, bool firstFlag, bool secondFlag, int fifth)
		: base(first, second, third, fourth, firstFlag, secondFlag, fifth)
	{
	}

	public override void WriteParameters(Dictionary<string, int> stringTable)
	{
		base.WriteParameters(stringTable);
		// The fields are index, X, Y and Z, with ';' closing the record, and ReadParameters reads
		// them back from parts[1] through parts[4].
		this.WriteValue(this.ItemIndex, ',');
		this.WriteValue(this.Position.X, ',');
		this.WriteValue(this.Position.Y, ',');
		this.WriteValue(this.Position.Z, ';');
	}

	public override void ReadParameters(string data, List<ElementBase2> entities)
	{
		string[] parts = ElementBase2.SplitFields(data);
		this.ItemIndex = StringUtility.ParseCount(parts[1]);
		this.Link(this.ItemIndex, entities);
		this.Position = new Point3D(devDept.Geometry.Utility.DoubleParse(parts[2]), devDept.Geometry.Utility.DoubleParse(parts[3]), devDept.Geometry.Utility.DoubleParse(parts[4]));
	}

	/// <summary>
	/// The content is numbered right after this item, so ItemIndex points at it. It is then added
	/// to Children.
	/// </summary>
	public override void Resolve(ref int index, string name)
	{
		// The content resolves before ItemIndex is taken, and the index is recorded before
		// content.Assign receives the counter.
		base.Resolve(ref index, name);
		this.content.Resolve(ref index, name);
		this.ItemIndex = index;
		this.content.Assign(ref index);
		this.content.SetGroup(StringResolver.Lookup(965886562));
		this.Children.Add(this.content);
	}
}
