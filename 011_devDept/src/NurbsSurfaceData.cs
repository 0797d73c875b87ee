/*
 * Parses one surface record from a split text line into a type code, two knot arrays and a grid of
 * 4 by 4 control-point patches, and exposes them through GetData. Only records of type 3 are
 * parsed past the type field.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class NurbsSurfaceData : Entity2
{
    private int surfaceType;
    private int form;
    private double[] uKnots;
    private double[] vKnots;
    private Vector3D[,][,] patches;
    public NurbsSurfaceData(bool enabled, string text, System.Drawing.Color color, bool option) : base(StringResources.GetString(923234295), enabled, text, color)
    {
        isFlagged = 114;
        label = StringResources.GetString(923233316);
    }
    public NurbsSurfaceData(int first, int second, int third, int fourth, bool flagA, bool flagB, int fifth) : base(first, second, third, fourth, flagA, flagB, fifth)
    {
    }
    /// <summary>
    /// Returns the stored arrays themselves, so a caller that changes them changes this object's
    /// data.
    /// </summary>
    public void GetData(out int type, out double[] knotsU, out double[] knotsV, out Vector3D[,][,] controlPatches)
    {
        type = surfaceType;
        knotsU = uKnots;
        knotsV = vKnots;
        controlPatches = patches;
    }
    public override void ProcessChildren(string line, List<Entity2> children)
    {
        int position;
        string[] fields = Entity2.SplitFields(line);
        surfaceType = StringCodec.ParseLengthPrefix(fields[1]);
        // For any other type the method returns after storing the type, so the knots and patches
        // keep their earlier values, or stay null if nothing was parsed before.
        if (surfaceType != 3)
        {
            return;
        }
        form = StringCodec.ParseLengthPrefix(fields[2]);
        int uCount = StringCodec.ParseLengthPrefix(fields[3]);
        int vCount = StringCodec.ParseLengthPrefix(fields[4]);
        uKnots = new double[uCount + 1];
        position = 5;
        for (int index = 0; index < uCount + 1; index++)
        {
            uKnots[index] = Utility.DoubleParse(fields[position++]);
        }
        vKnots = new double[vCount + 1];
        for (int index = 0; index < vCount + 1; index++)
        {
            vKnots[index] = Utility.DoubleParse(fields[position++]);
        }
        patches = new Vector3D[uCount, vCount][,];
        // Each patch stores 16 X values, then 16 Y, then 16 Z. A point reads fields position, +16
        // and +32, and after 16 points position skips 32 more; every u row after the first also
        // skips 48 fields first. With uCount 2 and vCount 1, the knots fill fields 5 to 9, patch
        // (0,0) uses 10 to 57, and patch (1,0) starts at 106.
        for (int u = 0; u < uCount; u++)
        {
            if (u != 0)
            {
                position += 48;
            }
            for (int v = 0; v < vCount; v++)
            {
                patches[u, v] = new Vector3D[4, 4];
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        // The first patch index is the column and the second is the row.
                        patches[u, v][column, row] = new Vector3D(Utility.DoubleParse(fields[position]), Utility.DoubleParse(fields[position + 16]), Utility.DoubleParse(fields[position + 32]));
                        position++;
                    }
                }
                position += 32;
            }
        }
    }
}
