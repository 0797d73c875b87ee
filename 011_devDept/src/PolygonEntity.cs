/*
 * Stores a polyline's points. They are read from one of two record layouts chosen by tag, and
 * always written in the three-coordinate layout. CreateEntity turns two or more points into an
 * Eyeshot LinearPath.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

#nullable disable
internal sealed class PolygonEntity : Entity2
{
    private int dataType;
    private int pointCount;
    public Point3D[] Points;

    public PolygonEntity(Point3D[] a, bool b, bool c, string d, Color e)
      : base(StringResources.GetString(923234295), c, d, e)
    {
        this.Points = a;
        this.isFlagged = (short) 106;
        this.label = StringResources.GetString(923234220);
        // b selects tag 12 instead of 2; ProcessChildren reads both tags through the
        // three-coordinate case.
        this.tag = !b ? (short) 2 : (short) 12;
    }

    public PolygonEntity(int a, int b, int c, int d, bool e, bool f, int g)
      : base(a, b, c, d, e, f, g)
    {
    }

    public override void ProcessChildren(string a, List<Entity2> b)
    {
        string[] strArray = Entity2.SplitFields(a);
        this.dataType = StringCodec.ParseLengthPrefix(strArray[1]);
        // Tags 1, 11 and 63 store X and Y per point with one shared Z in field 3, so point i uses
        // fields 4+2i and 5+2i. Tags 2 and 12 store X, Y and Z in fields 3+3i to 5+3i. Any other
        // tag leaves Points unchanged.
        switch (this.tag)
        {
            case 1:
            case 11:
            case 63:
                this.pointCount = StringCodec.ParseLengthPrefix(strArray[2]);
                this.Points = new Point3D[this.pointCount];
                double num = Utility.DoubleParse(strArray[3]);
                for (int index2 = 0; index2 < this.pointCount; ++index2)
                    this.Points[index2] = new Point3D(Utility.DoubleParse(strArray[4 + index2 * 2]), Utility.DoubleParse(strArray[5 + index2 * 2]), num);
                break;
            case 2:
            case 12:
                this.pointCount = StringCodec.ParseLengthPrefix(strArray[2]);
                this.Points = new Point3D[this.pointCount];
                for (int index1 = 0; index1 < this.pointCount; ++index1)
                    this.Points[index1] = new Point3D(Utility.DoubleParse(strArray[3 + index1 * 3]), Utility.DoubleParse(strArray[4 + index1 * 3]), Utility.DoubleParse(strArray[5 + index1 * 3]));
                break;
        }
    }

    public override void WriteFlagEntry(Dictionary<string, int> a)
    {
        base.WriteFlagEntry(a);
        // Always writes 2 as the first field, then the count, in the three-coordinate layout. At
        // least one point is needed, because the last is written after the loop.
        this.AppendNumber(2, ',');
        this.AppendNumber(this.Points.GetLength(0), ',');
        int index = this.Points.GetLength(0) - 1;
        for (int index1 = 0; index1 < index; ++index1)
        {
            this.AppendFloat(this.Points[index1].X, ',');
            this.AppendFloat(this.Points[index1].Y, ',');
            this.AppendFloat(this.Points[index1].Z, ',');
        }
        this.AppendFloat(this.Points[index].X, ',');
        this.AppendFloat(this.Points[index].Y, ',');
        this.AppendFloat(this.Points[index].Z, ';');
    }

    /// <summary>The polyline through the points of the record.</summary>
    public override devDept.Eyeshot.Entities.Entity CreateEntity(List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify)
    {
        // Fewer than two points cannot form a path, so null is returned.
        if (Points == null || Points.Length < 2)
            return null;
        return Placed(new devDept.Eyeshot.Entities.LinearPath(Points), entities);
    }
}
