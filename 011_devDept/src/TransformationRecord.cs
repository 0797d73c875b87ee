/*
 * Stores a 4x4 transformation matrix as an entity record that can be written as a flagged entry
 * and read back from a field list. Only the top three rows, twelve values, are written and read,
 * and reading sets the last row to 0, 0, 0, 1. Normalize returns a new record built from a scaled
 * clone, while ExtractScale divides the record's own matrix in place and returns the same record.
 */
using System.Collections.Generic;

internal sealed class TransformationRecord : Entity2
{
    private double[,] matrix;

    internal TransformationRecord(devDept.Geometry.Transformation elemTr, string layerName)
        : base(StringResources.GetString(923234295), false, layerName, System.Drawing.Color.Black)
    {
        // The matrix is copied entry by entry, so later changes to elemTr do not reach this
        // record.
        matrix = new double[4, 4];

        for (int r = 0; r < 4; r++) {
            for (int c = 0; c < 4; c++) {
                matrix[r, c] = elemTr.Matrix[r, c];
            }
        }
        isFlagged = 124;
        label = StringResources.GetString(923233093);
    }

    public TransformationRecord(double[,] matrix, string layerName)
        : base(StringResources.GetString(923234295), false, layerName, System.Drawing.Color.Black)
    {
        // The array is kept as given rather than copied, so the caller's later changes show
        // through.
        this.matrix = matrix;
        isFlagged = 124;
        label = StringResources.GetString(923233093);
    }

    public TransformationRecord(int index, int backgroundColor, int foregroundColor, int weight, bool display, bool blank, int colorMap)
        : base(index, backgroundColor, foregroundColor, weight, display, blank, colorMap)
    {
        /*nop*/
    }

    public override void WriteFlagEntry(Dictionary<string, int> adpTypeList)
    {
        // Writes row by row after the base entry, with the last value ending in a different
        // terminator than the others. Row 3 is not written.
        base.WriteFlagEntry(adpTypeList);
        AppendFloat(matrix[0, 0], ',');
        AppendFloat(matrix[0, 1], ',');
        AppendFloat(matrix[0, 2], ',');
        AppendFloat(matrix[0, 3], ',');

        AppendFloat(matrix[1, 0], ',');
        AppendFloat(matrix[1, 1], ',');
        AppendFloat(matrix[1, 2], ',');
        AppendFloat(matrix[1, 3], ',');

        AppendFloat(matrix[2, 0], ',');
        AppendFloat(matrix[2, 1], ',');
        AppendFloat(matrix[2, 2], ',');
        AppendFloat(matrix[2, 3], ';');
    }

    public override void ProcessChildren(string entityStr, List<Entity2> referenceEntityList)
    {
        // Fields 1 to 12 hold the matrix in row order and field 0 is skipped, so fewer than 13
        // fields throws. Row 3 gets 0, 0, 0, 1 because the new array starts zeroed.
        string[] syntaxList = Entity2.SplitFields(entityStr);
        matrix = new double[4, 4];
        matrix[0, 0] = devDept.Geometry.Utility.DoubleParse(syntaxList[1]);
        matrix[0, 1] = devDept.Geometry.Utility.DoubleParse(syntaxList[2]);
        matrix[0, 2] = devDept.Geometry.Utility.DoubleParse(syntaxList[3]);
        matrix[0, 3] = devDept.Geometry.Utility.DoubleParse(syntaxList[4]);

        matrix[1, 0] = devDept.Geometry.Utility.DoubleParse(syntaxList[5]);
        matrix[1, 1] = devDept.Geometry.Utility.DoubleParse(syntaxList[6]);
        matrix[1, 2] = devDept.Geometry.Utility.DoubleParse(syntaxList[7]);
        matrix[1, 3] = devDept.Geometry.Utility.DoubleParse(syntaxList[8]);

        matrix[2, 0] = devDept.Geometry.Utility.DoubleParse(syntaxList[9]);
        matrix[2, 1] = devDept.Geometry.Utility.DoubleParse(syntaxList[10]);
        matrix[2, 2] = devDept.Geometry.Utility.DoubleParse(syntaxList[11]);
        matrix[2, 3] = devDept.Geometry.Utility.DoubleParse(syntaxList[12]);
        matrix[3, 3] = 1.0;
    }

    public devDept.Geometry.Transformation ToTransformation()
    {
        devDept.Geometry.Transformation tr = new devDept.Geometry.Transformation();
        for (int r = 0; r < 4; r++) {
            for (int c = 0; c < 4; c++) {
                tr.Matrix[r, c] = matrix[r, c];
            }
        }
        return tr;
    }

    public TransformationRecord Normalize(out double scale)
    {
        devDept.Geometry.Transformation tr = new devDept.Geometry.Transformation(matrix);
        devDept.Geometry.Transformation tr1 = (devDept.Geometry.Transformation)tr.Clone();

        // The scale comes from ScaleFactorX. Unless it is within the zero tolerance of 1, it
        // divides the 3x3 part of the clone only, so the translation and this record's matrix stay
        // unchanged.
        scale = tr.ScaleFactorX;
        if (devDept.Geometry.Utility.Compare(devDept.Geometry.Utility.ZeroTolerance, scale, 1.0) != 0) {
            tr1[0, 0] /= scale;
            tr1[0, 1] /= scale;
            tr1[0, 2] /= scale;
            tr1[1, 0] /= scale;
            tr1[1, 1] /= scale;
            tr1[1, 2] /= scale;
            tr1[2, 0] /= scale;
            tr1[2, 1] /= scale;
            tr1[2, 2] /= scale;
        }

        return new TransformationRecord(tr1, suffix);
    }

    /// <summary>
    /// Takes the uniform scale out of the matrix: the rotation part is divided by the length of its
    /// first column, which is given back as factor; the translation is kept.
    /// </summary>
    internal TransformationRecord ExtractScale(out double factor) {
        // For example, a first column of (2, 0, 0) gives factor 2, and the whole 3x3 part is
        // halved. A zero length leaves the matrix as it is and is reported as 1.
        factor = System.Math.Sqrt(matrix[0, 0] * matrix[0, 0] + matrix[1, 0] * matrix[1, 0] + matrix[2, 0] * matrix[2, 0]);
        if (factor > 0 && factor != 1)
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    matrix[r, c] /= factor;
        if (factor == 0)
            factor = 1;
        return this;
    }

    /// <summary>The transformation of the record's matrix (its last row 0, 0, 0, 1).</summary>
    internal devDept.Geometry.Transformation GetTransformation() {
        // Rows 0 to 2 are copied into a fresh array, and whatever the stored row 3 holds is
        // ignored.
        double[,] m = new double[4, 4];
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 4; c++)
                m[r, c] = matrix[r, c];
        m[3, 3] = 1;
        return new devDept.Geometry.Transformation(m);
    }
}
