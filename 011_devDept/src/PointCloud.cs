/*
 * Stores an array of points as one record. WriteFlagEntry writes the count and then X, Y and Z for
 * each point, ending the last with ';'. ProcessChildren rebuilds the array from that layout.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;

#nullable disable
internal sealed class PointCloudRecord : Entity2
{
    public Point3D[] points;

    public PointCloudRecord(Point3D[] a, string b)
      : base(StringResources.GetString(923234295), visible: false, b, Color.Black)
    {
        this.points = a;
        this.isFlagged = (short) 502;
        this.label = StringResources.GetString(923233063);
        this.tag = (short) 1;
    }

    public PointCloudRecord(int a, int b)
      : base(a, 0, 0, 0, true, false, b)
    {
    }

    public override void WriteFlagEntry(Dictionary<string, int> a)
    {
        base.WriteFlagEntry(a);
        // At least one point is required, since the last point is written after the loop.
        int length = this.points.Length;
        this.AppendNumber(length, ',');
        for (int index = 0; index < length - 1; ++index)
        {
            Point3D point3D = this.points[index];
            this.AppendFloat(point3D.X, ',');
            this.AppendFloat(point3D.Y, ',');
            this.AppendFloat(point3D.Z, ',');
        }
        Point3D point3D1 = this.points[length - 1];
        this.AppendFloat(point3D1.X, ',');
        this.AppendFloat(point3D1.Y, ',');
        this.AppendFloat(point3D1.Z, ';');
    }

    public override void ProcessChildren(string a, List<Entity2> b)
    {
        string[] strArray = Entity2.SplitFields(a);
        // Point i is read from fields 2+3i, 3+3i and 4+3i. For two points the count is at field 1
        // and the points use fields 2 to 4 and 5 to 7.
        int num = StringCodec.ParseLengthPrefix(strArray[1]);
        this.points = new Point3D[num];
        for (int index = 0; index < num; ++index)
            this.points[index] = new Point3D(Utility.DoubleParse(strArray[2 + index * 3]), Utility.DoubleParse(strArray[3 + index * 3]), Utility.DoubleParse(strArray[4 + index * 3]));
    }
}
