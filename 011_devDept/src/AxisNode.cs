/// <summary>
/// Carries a 3D vector through a comma-separated record: WriteFlagEntry appends X, Y and Z after
/// the base fields, ending with a semicolon, and ProcessChildren reads them back from fields 1 to
/// 3, so both must keep that order.
/// </summary>
internal sealed class AxisNode : Entity2 {
    public devDept.Geometry.Vector3D Vector;
    public AxisNode(devDept.Geometry.Vector3D a, string b) : base(StringResources.GetString(923234295), false, b, System.Drawing.Color.Black) {
        this.Vector = a;
        this.isFlagged = 123;
        this.label = StringResources.GetString(923234175);
    }
    public AxisNode(int a, int b) : base(a, 0, 0, 0, true, false, b) {
    }
    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> a) {
        base.WriteFlagEntry(a);
        AppendFloat(Vector.X, ',');
        AppendFloat(Vector.Y, ',');
        AppendFloat(Vector.Z, ';');
    }

    public override void ProcessChildren(string a, System.Collections.Generic.List<Entity2> b) {
        string[] c = SplitFields(a);
        // A record with fewer than four fields throws IndexOutOfRangeException, and nothing here
        // catches it.
        this.Vector = new devDept.Geometry.Vector3D(devDept.Geometry.Utility.DoubleParse(c[1]), devDept.Geometry.Utility.DoubleParse(c[2]), devDept.Geometry.Utility.DoubleParse(c[3]));
    }
}
