using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class PositionedItem : EntityBase
{
	public int ItemIndex;

	public Point3D Position;

	private EntityBase content;

	public PositionedItem(EntityBase content, Point3D position, string layerName)
		: base(StringResolver.Lookup(966157161), false, layerName, Color.Black)
	{
		this.content = content;
		this.Position = position;
		// Both public constructors set the same type code and name, so serialization sees one
		// kind.
		this.fdd = 122;
		this.fde = StringResolver.Lookup(965893645);
	}

	public PositionedItem(EntityBase content, Point3D position, bool selected, string layerName, Color color)
		: base(StringResolver.Lookup(966157161), selected, layerName, color)
	{
		this.content = content;
		this.Position = position;
		this.fdd = 122;
		this.fde = StringResolver.Lookup(965893645);
	}

	public PositionedItem(int first, int second, int third, int fourth, bool firstFlag, bool secondFlag, int fifth)
		: base(first, second, third, fourth, firstFlag, secondFlag, fifth)
	{
	}

	/// <summary>
	/// The write order is index, X, Y, Z, ending with ';'. Deserialize reads parts 1-4 in that
	/// order, with part 0 handled by the base.
	/// </summary>
	public override void __naa05eddb6fd2209db336fa15(Dictionary<string, int> stringTable)
	{
		base.__naa05eddb6fd2209db336fa15(stringTable);
		this.fer(this.ItemIndex, ',');
		this.fet(this.Position.X, ',');
		this.fet(this.Position.Y, ',');
		this.fet(this.Position.Z, ';');
	}

	public override void Deserialize(string data, List<EntityBase> entities)
	{
		string[] parts = EntityBase.few(data);
		this.ItemIndex = StringUtility.ParseCount(parts[1]);
		this.fdv(this.ItemIndex, entities);
		this.Position = new Point3D(devDept.Geometry.Utility.DoubleParse(parts[2]), devDept.Geometry.Utility.DoubleParse(parts[3]), devDept.Geometry.Utility.DoubleParse(parts[4]));
	}

	/// <summary>
	/// The content is numbered right after this item, so ItemIndex points at it. It is then added
	/// to fdh.
	/// </summary>
	public override void __n0cafad94c324dcc8ae5fb022(ref int index, string name)
	{
		base.__n0cafad94c324dcc8ae5fb022(ref index, name);
		this.content.__n0cafad94c324dcc8ae5fb022(ref index, name);
		this.ItemIndex = index;
		this.content.fel(ref index);
		this.content.fdt(StringResolver.Lookup(965886562));
		this.fdh.Add(this.content);
	}
}
