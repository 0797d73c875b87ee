/*
 * Writes and reads a sphere record made of an origin point, a radius, an axis and a reference
 * direction. Prepare creates the three child entities from the plane and records their numbers,
 * and WriteFlagEntry writes those numbers with the radius. ProcessChildren parses them back, and
 * GetFrame turns them into geometry through an entity list.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class SphereEntity: Entity2
{
	private int originIndex;

	private int axisIndex;

	private int refDirectionIndex;

	private double radius;

	private Plane plane;

	public SphereEntity(Plane plane, double radius, string name): base(StringResources.GetString(923234295), false, name, System.Drawing.Color.Black)
	{
		this.plane = plane;
		this.radius = radius;
		isFlagged = 196;
		label = StringResources.GetString(923233193);
		tag = 1;
	}

	public SphereEntity(int id, int count): base(id, 0, 0, 0, true, false, count)
	{
	}

	public override void Prepare(ref int nextId, string name)
	{
		Entity2 origin = new PointEntity(plane.Origin, name);
		// Each index is nextId as read just before AssignNumber, so the children are numbered
		// origin, then axis, then reference direction.
		originIndex = nextId;
		origin.AssignNumber(ref nextId);
		children.Add(origin);
		Entity2 axis = new AxisNode(plane.AxisZ, name);
		axisIndex = nextId;
		axis.AssignNumber(ref nextId);
		children.Add(axis);
		Entity2 refDirection = new AxisNode(plane.AxisX, name);
		refDirectionIndex = nextId;
		refDirection.AssignNumber(ref nextId);
		children.Add(refDirection);
	}

	public override void WriteFlagEntry(Dictionary<string, int> ids)
	{
		base.WriteFlagEntry(ids);
		AppendNumber(originIndex, ',');
		AppendFloat(radius, ',');
		AppendNumber(axisIndex, ',');
		AppendNumber(refDirectionIndex, ';');
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] array = Entity2.SplitFields(line);
		originIndex = StringCodec.ParseLengthPrefix(array[1]);
		MarkHalfway(originIndex, entities);
		radius = Utility.DoubleParse(array[2]);
		// The axis and reference direction are read only when tag is 1; otherwise they keep their
		// current values.
		if (tag == 1)
		{
			axisIndex = StringCodec.ParseLengthPrefix(array[3]);
			refDirectionIndex = StringCodec.ParseLengthPrefix(array[4]);
		}
	}

	public void GetFrame(List<Entity2> entities, out Point3D origin, out Vector3D axis, out Vector3D refDirection, out double sphereRadius)
	{
		// Numbers are halved to index entities, so originIndex 14 reads entities[7]. An entity of
		// the wrong type throws at the cast.
		origin = ((PointEntity)entities[originIndex / 2]).GetPosition2();
		axis = ((AxisNode)entities[axisIndex / 2]).Vector;
		refDirection = ((AxisNode)entities[refDirectionIndex / 2]).Vector;
		sphereRadius = radius;
	}
}
