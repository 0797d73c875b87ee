/*
 * Represents a plane as the four coefficients of its equation plus an origin and a thickness,
 * built from a PlaneEquation or from three points. It is written to and read from a
 * comma-separated field record. Only the point form keeps its points, and Prepare then adds a
 * hidden PolygonEntity through them as a child. The fourth coefficient is stored negated and
 * negated back in ToPlane.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using devDept.Geometry;

#nullable disable
internal sealed class PlaneEntity : Entity2
{
    private double coefficientA;
    private double coefficientB;
    private double coefficientC;
    private double coefficientD;
    public Point3D origin = Point3D.Origin;
    public float thickness = 10f;
    public int layerIndex = -1;
    private Point3D[] definingPoints;

    public PlaneEntity(Point3D a, PlaneEquation b, float c, bool d, string e, Color f)
      : base(StringResources.GetString(923234295), d, e, f)
    {
        this.coefficientA = b.X;
        this.coefficientB = b.Y;
        this.coefficientC = b.Z;
        // ToPlane negates the stored value again, so D survives a round trip unchanged.
        this.coefficientD = -b.D;
        this.origin = a;
        this.thickness = c;
        this.isFlagged = (short) 108;
        this.label = StringResources.GetString(923229551);
        this.tag = (short) 0;
    }

    public PlaneEntity(Point3D[] a, bool b, string c, Color d)
      : base(StringResources.GetString(923234295), b, c, d)
    {
        // a needs at least three points. The first three define the plane, and all of them are
        // kept for the polygon child.
        Plane plane = new Plane(a[0], a[1], a[2]);
        this.coefficientA = plane.Equation.X;
        this.coefficientB = plane.Equation.Y;
        this.coefficientC = plane.Equation.Z;
        this.coefficientD = -plane.Equation.D;
        this.origin = plane.Origin;
        this.definingPoints = a;
        this.isFlagged = (short) 108;
        this.label = StringResources.GetString(923229551);
        this.tag = (short) 0;
    }

    public PlaneEntity(int a, int b, int c, int d, bool e, bool f, int g)
      : base(a, b, c, d, e, f, g)
    {
    }

    /// <summary>
    /// Does nothing, not even the base preparation, unless the point constructor stored points.
    /// layerIndex records a after the polygon's own Prepare and before AssignNumber is given it.
    /// </summary>
    public override void Prepare(ref int a, string b)
    {
        if (this.definingPoints == null)
            return;
        base.Prepare(ref a, b);
        Entity2 polygon = new PolygonEntity(this.definingPoints, true, false, StringResources.GetString(923200425), Color.Black);
        polygon.Prepare(ref a, b);
        this.layerIndex = a;
        polygon.AssignNumber(ref a);
        polygon.SetName(StringResources.GetString(923229361));
        this.children.Add(polygon);
    }

    public void GetEquation(out double a, out double b, out double c, out double d)
    {
        a = this.coefficientA;
        b = this.coefficientB;
        c = this.coefficientC;
        d = this.coefficientD;
    }

    /// <summary>
    /// Field order must match ProcessChildren: four coefficients, layerIndex, origin X, Y and Z,
    /// then thickness ending with ';'.
    /// </summary>
    public override void WriteFlagEntry(Dictionary<string, int> a)
    {
        base.WriteFlagEntry(a);
        this.AppendFloat(this.coefficientA, ',');
        this.AppendFloat(this.coefficientB, ',');
        this.AppendFloat(this.coefficientC, ',');
        this.AppendFloat(this.coefficientD, ',');
        this.AppendNumber(this.layerIndex, ',');
        this.AppendFloat(this.origin.X, ',');
        this.AppendFloat(this.origin.Y, ',');
        this.AppendFloat(this.origin.Z, ',');
        this.AppendFloat(this.thickness, ';');
    }

    /// <summary>
    /// Field 0 is not read here, and fields 1 to 4 are required. If more fields exist, indexes 5 to
    /// 9 must all be present. An empty field keeps the current value, and the origin uses fields 6
    /// to 8.
    /// </summary>
    public override void ProcessChildren(string a, List<Entity2> b)
    {
        string[] strArray = Entity2.SplitFields(a);
        this.coefficientA = Utility.DoubleParse(strArray[1]);
        this.coefficientB = Utility.DoubleParse(strArray[2]);
        this.coefficientC = Utility.DoubleParse(strArray[3]);
        this.coefficientD = Utility.DoubleParse(strArray[4]);
        if (strArray.Length <= 5)
            return;
        if (!string.IsNullOrEmpty(strArray[5]))
            this.layerIndex = StringCodec.ParseLengthPrefix(strArray[5]);
        if (!string.IsNullOrEmpty(strArray[6]))
            this.origin = new Point3D(Utility.DoubleParse(strArray[6]), Utility.DoubleParse(strArray[7]), Utility.DoubleParse(strArray[8]));
        if (string.IsNullOrEmpty(strArray[9]))
            return;
        this.thickness = (float) Utility.DoubleParse(strArray[9]);
    }

    public override void WriteSection(
      TextWriter a,
      ref int b)
    {
        this.WriteRecords(a, this.startIndex, 0, 0, 0, 0, 0, b, 0, 0);
        b += 2;
    }

    public Plane ToPlane()
    {
        return new Plane(new double[] { this.coefficientA, this.coefficientB, this.coefficientC, -this.coefficientD });
    }
}
