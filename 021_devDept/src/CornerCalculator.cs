/*
 * Turns a face number, sign bits and a row and column into a 3D point, using a TrigTable that all
 * instances share and that the first constructor call creates. ComputeCorner reads three values
 * from the table's rotation bounds, permutes them across X, Y and Z according to the face, then
 * negates axes according to the sign bits.
 */
using System.Diagnostics.CodeAnalysis;

internal sealed class CornerCalculator {

    #region Fields

    private long resolution;

    private static TrigTable table;

    #endregion

    #region Constructors

    public CornerCalculator(long resolution) {
        if (table == null) { table = new TrigTable(); }
        this.resolution = resolution;
    }

    #endregion

    #region Methods

    public devDept.Geometry.Point3D ComputeCorner(long face, long signs, long row, long column) {
        // Odd face numbers move the table lookup one row further.
        row += face & 1;

        double x, y, z;

        Bounds bounds = table.GetRotation(row, column, resolution);

        double first = x = bounds.GetLeft() * bounds.GetRight();
        double second = y = bounds.GetCenter();
        double third = z = bounds.GetBottom() * bounds.GetRight();

        // Face values outside 0 to 5 keep the face 0 order.
        switch ((int) face) {
            case 1:
                z = first;
                x = third;
                break;
            case 2:
                z = first;
                x = second;
                y = third;
                break;
            case 3:
                y = first;
                x = second;
                break;
            case 4:
                y = first;
                z = second;
                x = third;
                break;
            case 5:
                z = second;
                y = third;
                break;
            case 0:
                break;
        }

        // A clear bit negates its axis (4 for X, 2 for Y, 1 for Z), so signs 6 negates only Z.
        if ((signs & 4) == 0) { x = -x; }

        if ((signs & 2) == 0) { y = -y; }

        if ((signs & 1) == 0) { z = -z; }

        var point = new devDept.Geometry.Point3D(x, y, z);
        return point;
    }

    #endregion
}
