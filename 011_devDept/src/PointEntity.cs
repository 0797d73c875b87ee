/*
 * Stores one point, written as three coordinates ending with ';' and read back from fields 1 to 3.
 * CreateEntity converts it to an Eyeshot Point passed through Placed.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

#nullable disable
internal sealed class PointEntity : Entity2
{
    private Point3D position;

    public PointEntity(Point3D a, string b)
      : base(StringResources.GetString(923234295), visible: false, b, Color.Black)
    {
        this.position = a;
        this.isFlagged = (short) 116;
        this.label = StringResources.GetString(923233288);
    }

    public PointEntity(Point3D a, bool b, string c, Color d)
      : base(StringResources.GetString(923234295), b, c, d)
    {
        this.position = a;
        this.isFlagged = (short) 116;
        this.label = StringResources.GetString(923233288);
    }

    public PointEntity(int a, int b, int c, int d, bool e, bool f, int g)
      : base(a, b, c, d, e, f, g)
    {
    }

    public Point3D GetPosition2() => this.position;

    public override void WriteFlagEntry(Dictionary<string, int> a)
    {
        base.WriteFlagEntry(a);
        this.AppendFloat(this.GetPosition2().X, ',');
        this.AppendFloat(this.GetPosition2().Y, ',');
        this.AppendFloat(this.GetPosition2().Z, ';');
    }

    public override void ProcessChildren(string a, List<Entity2> b)
    {
        string[] strArray = Entity2.SplitFields(a);
        // With fewer than four fields there is no full coordinate triple, so the position falls
        // back to the origin instead of reading past the array.
        if (strArray.Length > 3)
            this.position = new Point3D(Utility.DoubleParse(strArray[1]), Utility.DoubleParse(strArray[2]), Utility.DoubleParse(strArray[3]));
        else
            this.position = Point3D.Origin;
    }

    /// <summary>
    /// Wraps the stored position in an Eyeshot Point and hands it, with entities, to Placed.
    /// </summary>
    public override devDept.Eyeshot.Entities.Entity CreateEntity(List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify) => Placed(new devDept.Eyeshot.Entities.Point(position), entities);
}
