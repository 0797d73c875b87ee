/*
 * An entity carrying a plane, a width and a height, serialised as references to three child
 * entities plus the two sizes. Prepare creates the children and records their indices, and
 * WriteFlagEntry writes those indices and the sizes. ProcessChildren reads them back in the same
 * field order, and GetFrame rebuilds the origin and axes from a loaded entity list.
 */
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using devDept.Geometry;

internal class TorusEntity : Entity2
{
    int originIndex, axisZIndex, axisXIndex;
    double width;
    double height;
    Plane plane;

    public TorusEntity(Plane plane, double width, double height, string aColor)
        : base(StringResources.GetString(923234295), false, aColor, Color.Black)
    {
        this.plane = plane;
        this.width = width;
        this.height = height;
        this.isFlagged = 198;
        this.label = StringResources.GetString(923233105);
        this.tag = 1;
    }

    public TorusEntity(int index, int usize)
        : base(index, 0, 0, 0, true, false, usize)
    {
    }

    public override void Prepare(ref int glob_index, string aColor)
    {
        Entity2 ent;
        ent = new PointEntity(plane.Origin, aColor);
        // Each index is captured before AssignNumber receives glob_index by reference, so it is
        // the value current when that child is numbered.
        this.originIndex = glob_index;
        ent.AssignNumber(ref glob_index);
        this.children.Add(ent);

        ent = new AxisNode(plane.AxisZ, aColor);
        this.axisZIndex = glob_index;
        ent.AssignNumber(ref glob_index);
        this.children.Add(ent);

        ent = new AxisNode(plane.AxisX, aColor);
        this.axisXIndex = glob_index;
        ent.AssignNumber(ref glob_index);
        this.children.Add(ent);
    }

    public override void WriteFlagEntry(Dictionary<string, int> sections)
    {
        base.WriteFlagEntry(sections);
        AppendNumber(this.originIndex, ',');
        AppendNumber(this.axisZIndex, ',');
        AppendFloat(this.width, ',');
        AppendFloat(this.height, ',');
        // The field order origin, axisZ, width, height, axisX must match the pieces read in
        // ProcessChildren, with ';' ending the entry.
        AppendNumber(this.axisXIndex, ';');
    }

    public override void ProcessChildren(string entityString, List<Entity2> entities)
    {
        string[] pieces;
        pieces = Entity2.SplitFields(entityString);

        this.originIndex = StringCodec.ParseLengthPrefix(pieces[1]);
        MarkHalfway(this.originIndex, entities);

        this.axisZIndex = StringCodec.ParseLengthPrefix(pieces[2]);
        this.width = Utility.DoubleParse(pieces[3]);
        this.height = Utility.DoubleParse(pieces[4]);

        // The fifth field is read only when tag is 1, which the first constructor sets.
        if (this.tag == 1)
        {
            this.axisXIndex = StringCodec.ParseLengthPrefix(pieces[5]);
        }
    }

    public void GetFrame(List<Entity2> entities, out Point3D origin, out Vector3D axisZ, out Vector3D axisX, out double width, out double height)
    {
        // Stored indices are halved to index the list, so an origin index of 14 reads entities[7].
        origin = ((PointEntity)entities[this.originIndex / 2]).GetPosition2();
        axisZ = ((AxisNode)entities[this.axisZIndex / 2]).Vector;
        axisX = ((AxisNode)entities[this.axisXIndex / 2]).Vector;
        width = this.width;
        height = this.height;
    }
}
