/*
 * Writes a Plane as an entity with three children and rebuilds a Plane from entities that have
 * been read back. Prepare creates an origin point and two axis nodes, numbers them through fid and
 * remembers those numbers, which WriteFlagEntry then writes. ProcessChildren reads the numbers
 * back from a split line, and ComputePlane looks the children up in the converted list to build
 * the Plane. A tag of 1 marks that an X axis is present.
 */
using devDept.Geometry;
using System.Collections.Generic;
using System.Drawing;

internal sealed class PlaneSectionNode : Entity2
{
	private int originIndex;

	private int axisZIndex;

	private int axisXIndex;

	private Plane plane;

	public PlaneSectionNode(Plane origin3D, string randomID)
		: base(StringResources.GetString(923234295), false, randomID, Color.Black)
	{
		this.plane = origin3D;
		base.isFlagged = 190;
		base.label = StringResources.GetString(923233301);
		base.tag = 1;
	}

	public PlaneSectionNode(int user, int id)
		: base(user, 0, 0, 0, true, false, id)
	{
	}

	public override void Prepare(ref int fid, string randomID)
	{
		Entity2 point = new PointEntity(this.plane.Origin, false, randomID, Color.Black);
		// Records fid as it was before this child's AssignNumber call.
		this.originIndex = fid;
		point.AssignNumber(ref fid);
		point.SetName(StringResources.GetString(923229361));
		base.children.Add(point);
		Entity2 axisZ = new AxisNode(this.plane.AxisZ, randomID);
		this.axisZIndex = fid;
		axisZ.AssignNumber(ref fid);
		base.children.Add(axisZ);
		Entity2 axisX = new AxisNode(this.plane.AxisX, randomID);
		this.axisXIndex = fid;
		axisX.AssignNumber(ref fid);
		base.children.Add(axisX);
	}

	public override void WriteFlagEntry(Dictionary<string, int> dic)
	{
		base.WriteFlagEntry(dic);
		this.AppendNumber(this.originIndex, ',');
		this.AppendNumber(this.axisZIndex, ',');
		// The three numbers are separated by commas, and the entry ends with ';'.
		this.AppendNumber(this.axisXIndex, ';');
	}

	public override void ProcessChildren(string line, List<Entity2> colors)
	{
		string[] array = Entity2.SplitFields(line);
		this.originIndex = StringCodec.ParseLengthPrefix(array[1]);
		base.MarkHalfway(this.originIndex, colors);
		this.axisZIndex = StringCodec.ParseLengthPrefix(array[2]);
		// The X axis field is read only when tag is 1.
		if (base.tag == 1)
		{
			this.axisXIndex = StringCodec.ParseLengthPrefix(array[3]);
		}
	}

	public Plane ComputePlane(List<Entity2> converted)
	{
		// The stored numbers are halved to index the converted list.
		PointEntity point = (PointEntity)converted[this.originIndex / 2];
		AxisNode axisZ = (AxisNode)converted[this.axisZIndex / 2];
		Plane result;
		if (base.tag == 1)
		{
			AxisNode axisX = (AxisNode)converted[this.axisXIndex / 2];
			// Passes the origin, the X axis and the cross product of Z and X; without an X axis,
			// only the origin and Z are used.
			result = new Plane(point.GetPosition2(), axisX.Vector, Vector3D.Cross(axisZ.Vector, axisX.Vector));
		}
		else
		{
			result = new Plane(point.GetPosition2(), axisZ.Vector);
		}
		return result;
	}
}
