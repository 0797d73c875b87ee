/*
 * Stores a plane as a marker element with three children: an origin point and two axis records.
 * BuildChildren creates the children and remembers their indices. WriteData and ReadData save and
 * restore those indices together with the size, and GetPlaneFrame reads the plane back from a
 * loaded element list.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

internal sealed class PlaneAxisMarker : Element4
{
	private int originIndex;

	private int axisZIndex;

	private int axisXIndex;

	private double size;

	private Plane plane;

	public PlaneAxisMarker(Plane plane, double size, string layerName) : base(StringLookup.GetString(1159777672),
		false,
		layerName,
		Color.Black)
	{
		this.plane = plane;
		this.size = size;
		gab = 196;
		gac = StringLookup.GetString(1159810200);
		gah = 1;
	}

	public PlaneAxisMarker(int id, int version) : base(id, 0, 0, 0, true, false, version)
	{
	}

	public override void BuildChildren(ref int nextIndex, string layerName)
	{
		Element4 origin = new PointRecord2(plane.Origin, layerName);
		// Each index is recorded before gbj advances nextIndex, so it holds nextIndex as it stood
		// just before that child's call.
		originIndex = nextIndex;
		origin.gbj(ref nextIndex);
		gaf.Add(origin);
		Element4 axisZ = new cdk(plane.AxisZ, layerName);
		axisZIndex = nextIndex;
		axisZ.gbj(ref nextIndex);
		gaf.Add(axisZ);
		Element4 axisX = new cdk(plane.AxisX, layerName);
		axisXIndex = nextIndex;
		axisX.gbj(ref nextIndex);
		gaf.Add(axisX);
	}

	public override void WriteData(Dictionary<string, int> names)
	{
		base.WriteData(names);
		gbp(originIndex, ',');
		gbq(size, ',');
		gbp(axisZIndex, ',');
		gbp(axisXIndex, ';');
	}

	public override void ReadData(string line, List<Element4> elements)
	{
		var values = gbt(line);
		originIndex = TextCodec.ParseLengthValue(values[1]);
		gau(originIndex, elements);
		size = Utility.DoubleParse(values[2]);
		// The axis indices are read only when gah is 1, which the plane constructor sets. Any
		// other value leaves both indices as they were.
		if (gah == 1)
		{
			axisZIndex = TextCodec.ParseLengthValue(values[3]);
			axisXIndex = TextCodec.ParseLengthValue(values[4]);
		}
	}

	public void GetPlaneFrame(List<Element4> elements, out Point3D origin, out Vector3D axisZ, out Vector3D axisX, out double planeSize)
	{
		// Stored indices are halved to find list positions, so index 6 reads elements[3].
		origin = ((PointRecord2)elements[originIndex / 2]).GetPosition();
		axisZ = ((cdk)elements[axisZIndex / 2]).acno;
		axisX = ((cdk)elements[axisXIndex / 2]).acno;
		planeSize = size;
	}
}
