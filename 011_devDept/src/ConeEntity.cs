using System;
using System.Collections.Generic;
using devDept.Geometry;

/// <summary>
/// The IGES right circular conical surface (entity 194): a placement frame (location point, axis, reference
/// direction), the radius at the location and the semi-angle, which the entity stores in degrees; form 1 carries the
/// reference direction. Written like SphereEntity and TorusEntity; its directory label is left blank, as the label
/// text of this entity is not among the declared lookups.
/// </summary>
internal sealed class ConeEntity : Entity2
{
	private int originIndex;

	private int axisIndex;

	private int refDirectionIndex;

	private double radius;

	/// <summary>The semi-angle, in radians.</summary>
	private double halfAngle;

	private Plane plane;

	public ConeEntity(Plane plane, double radius, double halfAngle, string name) : base(StringResources.GetString(923234295), false, name, System.Drawing.Color.Black)
	{
		this.plane = plane;
		this.radius = radius;
		this.halfAngle = halfAngle;
		isFlagged = 194;
		tag = 1;
	}

	public ConeEntity(int id, int count) : base(id, 0, 0, 0, true, false, count)
	{
	}

	/// <summary>
	/// Each index is read before AssignNumber advances nextId, so it is the number that child gets;
	/// WriteFlagEntry relies on these three.
	/// </summary>
	public override void Prepare(ref int nextId, string name)
	{
		Entity2 origin = new PointEntity(plane.Origin, name);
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

	/// <summary>Location, axis, radius, semi-angle in degrees and reference direction.</summary>
	public override void WriteFlagEntry(Dictionary<string, int> ids)
	{
		base.WriteFlagEntry(ids);
		AppendNumber(originIndex, ',');
		AppendNumber(axisIndex, ',');
		AppendFloat(radius, ',');
		AppendFloat(halfAngle * 180.0 / Math.PI, ',');
		AppendNumber(refDirectionIndex, ';');
	}

	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] array = Entity2.SplitFields(line);
		originIndex = StringCodec.ParseLengthPrefix(array[1]);
		MarkHalfway(originIndex, entities);
		axisIndex = StringCodec.ParseLengthPrefix(array[2]);
		radius = Utility.DoubleParse(array[3]);
		halfAngle = Utility.DoubleParse(array[4]) * Math.PI / 180.0;
		// The reference direction is read only in form 1.
		if (tag == 1)
		{
			refDirectionIndex = StringCodec.ParseLengthPrefix(array[5]);
		}
	}
}
