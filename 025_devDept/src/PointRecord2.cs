/*
 * A point entity that stores one 3D position. The two geometry constructors set its type code and
 * type string. The handle-based constructor leaves the position for ReadValues to fill. Writing
 * and reading put the position as three numbers after the fields handled by the base Element4.
 */
using System.Collections.Generic;
using System.Drawing;

using devDept.Geometry;

internal sealed class PointRecord2 : Element4
{
	#region Members

	Point3D basePoint;

	#endregion

	#region Constructors

	/// <summary>
	/// Defaults to invisible and black. Both geometry constructors pass the same looked-up name to
	/// the base class.
	/// </summary>
	public PointRecord2(Point3D point, string layer)
		: base(StringLookup.GetString(1159777672), false, layer, Color.Black)
	{
		this.basePoint = point;

		typeCode = 116;
		typeString = StringLookup.GetString(1159797361);
	}

	public PointRecord2(Point3D point, bool isVisible, string layer, Color color)
		: base(StringLookup.GetString(1159777672), isVisible, layer, color)
	{
		this.basePoint = point;

		typeCode = 116;
		typeString = StringLookup.GetString(1159797361);
	}

	public PointRecord2(int handle, int layerHandle, int colorMethod, int color, bool isVisible, bool order, int erasable)
		: base(handle, layerHandle, colorMethod, color, isVisible, order, erasable)
	{

	}
	#endregion

	//////////////////////////////////////////////

	public Point3D GetPosition()
	{
		return basePoint;
	}

	#region PERSISTENCE

	public override void WriteValues(Dictionary<string, int> layersDict)
	{
		base.WriteValues(layersDict);

		// X and Y end with a comma and Z with a semicolon, which closes the record after the base
		// fields.
		WriteNumber(GetPosition().X, ',');
		WriteNumber(GetPosition().Y, ',');
		WriteNumber(GetPosition().Z, ';');
	}

	//////////////////////////////////////////////

	public override void ReadValues(string ddll, List<Element4> entityList)
	{
		string[] values = GetValues(ddll);

		// Index 0 is skipped and the coordinates come from indices 1 to 3. A record with fewer
		// than four values reads as the origin rather than failing.
		if (values.Length > 3)
			basePoint = new Point3D(Utility.DoubleParse(values[1]), Utility.DoubleParse(values[2]), Utility.DoubleParse(values[3]));
		else
			basePoint = Point3D.Origin;
	}

	#endregion
}
