/*
 * Stores a vector, a scale and an index and writes them as one record after the base entry: X, Y,
 * Z and scale as floats, then the index as a number ending in ';'. ProcessChildren reads fields 1
 * to 5 in that same order and passes the index to MarkHalfway together with the entity list.
 */
using System.Collections.Generic;
using System;

internal sealed class Vector3DItem : Entity2
{
    public devDept.Geometry.Vector3D Vector;
    public double Scale;
    public int Index;

    /// <summary>
    /// Index is not set here and stays 0 until assigned or read back by ProcessChildren.
    /// </summary>
    public Vector3DItem(devDept.Geometry.Vector3D vector, double scale, bool enabled, string layer, System.Drawing.Color color, bool reserved) : base("SPRING", enabled, layer, color) { // "Super" constructor
        Vector = vector;
        Scale = scale;
        isFlagged = 140; // real index
        label = "IJCEACKL"; // virtual index
    }

    /// <summary>
    /// Constructor for deserialization.
    /// </summary>
    public Vector3DItem(int id, int arg1, int arg2, int arg3, bool flag1, bool flag2, int tag) : base(id, arg1, arg2, arg3, flag1, flag2, tag) {
    }

    public override void WriteFlagEntry(System.Collections.Generic.Dictionary<System.String, System.Int32> indices) {
        base.WriteFlagEntry(indices);
        AppendFloat(Vector.X, ',');
        AppendFloat(Vector.Y, ',');
        AppendFloat(Vector.Z, ',');
        AppendFloat(Scale, ',');
        AppendNumber(Index, ';');
    }

    public override void ProcessChildren(string line, System.Collections.Generic.List<Entity2> entities) {
        string[] fields = Entity2.SplitFields(line);
        // Field 0 is not read here; the values start at field 1.
        Vector = new devDept.Geometry.Vector3D(devDept.Geometry.Utility.DoubleParse(fields[1]), devDept.Geometry.Utility.DoubleParse(fields[2]), devDept.Geometry.Utility.DoubleParse(fields[3]));
        Scale = devDept.Geometry.Utility.DoubleParse(fields[4]);
        Index = StringCodec.ParseLengthPrefix(fields[5]);
        MarkHalfway(Index, entities);
    }
}
