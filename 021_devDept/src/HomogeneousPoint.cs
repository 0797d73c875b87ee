/*
 * Keeps four homogeneous coordinates with an integer group tag that defaults to -1, and writes the
 * point out through ModelExporter in PrintInfo.
 */
using devDept.Geometry;

internal sealed class HomogeneousPoint
{
    private int group;
    private double[] coordinates;

    public HomogeneousPoint(double a, double b, double c, double d)
    {
        this.SetGroup(-1);
        this.coordinates = new double[] { a, b, c, d };
    }

    public HomogeneousPoint(double a, double b, double c, double d, int e)
    {
        this.SetGroup(e);
        this.coordinates = new double[] { a, b, c, d };
    }

    /// <summary>
    /// Takes the first three values of a.jos() and sets the fourth coordinate to 1.0.
    /// </summary>
    internal HomogeneousPoint(ControlPoint a)
    {
        this.SetGroup(-1);
        this.coordinates = new double[] { a.jos()[0], a.jos()[1], a.jos()[2], 1.0 };
    }

    /// <summary>
    /// Returns the stored array itself, so writes by the caller change this point.
    /// </summary>
    public double[] GetCoordinates() =>
        this.coordinates;

    internal int GetGroup() =>
        this.group;

    internal void SetGroup(int a)
    {
        this.group = a;
    }

    /// <summary>
    /// Gets a value for the coordinates from ControlPoint.jou and starts a record whose text
    /// BeginRecord fills in. It then appends the formatted value, writes the line and returns the
    /// number BeginRecord gave.
    /// </summary>
    internal int PrintInfo()
    {
        int num2 = ControlPoint.jou(this.GetCoordinates());
        string text = string.Empty;
        int num = ModelExporter.BeginRecord(StringResolver.Lookup(966216585), ref text);
        text = text + string.Format(StringResolver.Lookup(966216662), num2);
        ModelExporter.GetOutput().WriteLine(text);
        return num;
    }
}
