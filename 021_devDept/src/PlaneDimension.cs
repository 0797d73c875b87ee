/*
 * A plane dimension entity holding an origin, a height, a normal and a direction. CreateChildren
 * adds a point label for the origin and vectors for the plane's Z and X axes, recording each
 * child's index. WriteFields writes those indices and the height, and ReadFields reads them back.
 * GetGeometry later turns the indices into positions in an entity list.
 */
using System.Collections.Generic;
using System.Drawing;

internal sealed class PlaneDimension : EntityBase
{
    private int originIndex;
    private int normalIndex;
    private int directionIndex;
    private double height;
    private devDept.Geometry.Plane plane;

    /// <summary>
    /// Construction from a plane sets entity code 196 and format version 1, which ReadFields checks
    /// before reading the normal and direction.
    /// </summary>
    public PlaneDimension(devDept.Geometry.Plane plane, double height, string name)
        : base(StringResolver.Lookup(966157161), false, name,
               Color.Black)
    {
        this.plane = plane;
        this.height = height;
        EntityCode = 196;
        ClassName = StringResolver.Lookup(965893748);
        FormatVersion = 1;
    }

    /// <summary>
    /// This constructor leaves plane and height unset, so ReadFields must fill them.
    /// </summary>
    public PlaneDimension(int handle,
        int colorIndex) : base(handle, 0, 0, 0, true,
                                                  false, colorIndex)
    {
    }

    /// <summary>
    /// Each index is recorded before AssignIndex takes the shared ref counter, so the stored value
    /// is the one handed to that child. The children come in origin, normal, direction order.
    /// </summary>
    public override void CreateChildren(ref int index, string name)
    {
        EntityBase child =
            new PointLabel(plane.Origin, name);
        originIndex = index;
        child.AssignIndex(ref index);
        Children.Add(child);

        child =
            new VectorEntity(plane.AxisZ, name);
        normalIndex = index;
        child.AssignIndex(ref index);
        Children.Add(child);

        child =
            new VectorEntity(plane.AxisX, name);
        directionIndex = index;
        child.AssignIndex(ref index);
        Children.Add(child);
    }

    public override void WriteFields(Dictionary<string, int> handles)
    {
        base.WriteFields(handles);

        WriteIndex(originIndex, ',');
        WriteDouble(height, ',');
        WriteIndex(normalIndex, ',');
        // The direction index ends the record with ';' and not ','.
        WriteIndex(directionIndex, ';');
    }

    public override void ReadFields(string line, List<EntityBase> entities)
    {
        // fields[0] is not read here; fields 1 and 2 are origin and height, and 3 and 4 are the
        // normal and direction, read only for version 1.
        string[] fields = EntityBase.SplitFields(line);

        originIndex = StringUtility.ParseCount(fields[1]);
        ResolveReference(originIndex, entities);

        height = devDept.Geometry.Utility.DoubleParse(fields[2]);
        if (FormatVersion == 1)
        {
            normalIndex = StringUtility.ParseCount(fields[3]);
            directionIndex = StringUtility.ParseCount(fields[4]);
        }
    }

    public void GetGeometry(List<EntityBase> entities,
                           out devDept.Geometry.Point3D loc,
                           out devDept.Geometry.Vector3D nx,
                           out devDept.Geometry.Vector3D ny, out double hei)
    {
        // Stored indices are halved to reach the list position, so an origin index of 6 reads
        // entities[3]. nx takes the normal (plane Z axis) and ny the direction (plane X axis).
        loc = ((PointLabel) entities[originIndex/2]).GetPosition();
        nx = ((VectorEntity) entities[normalIndex/2]).Vector;
        ny = ((VectorEntity) entities[directionIndex/2]).Vector;
        hei = height;
    }
}
