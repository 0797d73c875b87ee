internal sealed class SegmentRecord : Entity2 {
    public devDept.Geometry.Point3D start;
    public devDept.Geometry.Point3D end;
    public SegmentRecord(devDept.Geometry.Point3D start, devDept.Geometry.Point3D end, bool isVisible, string layerName, System.Drawing.Color color, bool isLocked) : base(StringResources.GetString(923234295), isVisible, layerName, color) {
        this.start = start;
        this.end = end;
        isFlagged = 110;
        label = StringResources.GetString(923233399);
    }
    public SegmentRecord(int id, int layerIndex, int colorIndex, int styleIndex, bool isVisible, bool isLocked, int version) : base(id, layerIndex, colorIndex, styleIndex, isVisible, isLocked, version) {
    }
    public devDept.Geometry.Point3D GetStart() {
        return start;
    }
    public devDept.Geometry.Point3D GetEnd() {
        return end;
    }
    /// <summary>
    /// Writes the six coordinates after the base fields, separated by commas and ended by ';'.
    /// ProcessChildren reads them back from fields 1 to 6 in the same order.
    /// </summary>
    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<string, int> indices) {
        base.WriteFlagEntry(indices);
        AppendFloat(start.X, ',');
        AppendFloat(start.Y, ',');
        AppendFloat(start.Z, ',');
        AppendFloat(end.X, ',');
        AppendFloat(end.Y, ',');
        AppendFloat(end.Z, ';');
    }
    public override void ProcessChildren(string line, System.Collections.Generic.List<Entity2> entities) {
        string[] fields = Entity2.SplitFields(line);
        start = new devDept.Geometry.Point3D(devDept.Geometry.Utility.DoubleParse(fields[1]), devDept.Geometry.Utility.DoubleParse(fields[2]), devDept.Geometry.Utility.DoubleParse(fields[3]));
        end = new devDept.Geometry.Point3D(devDept.Geometry.Utility.DoubleParse(fields[4]), devDept.Geometry.Utility.DoubleParse(fields[5]), devDept.Geometry.Utility.DoubleParse(fields[6]));
    }

    public override devDept.Eyeshot.Entities.Entity CreateEntity(System.Collections.Generic.List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify) {
        return Placed(new devDept.Eyeshot.Entities.Line(start, end), entities);
    }
}
