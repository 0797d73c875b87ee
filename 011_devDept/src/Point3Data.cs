/// <summary>
/// Holds a mutable 3D coordinate, and the parameterless constructor leaves all three at zero.
/// </summary>
internal sealed class Point3Data
{
    public double X;
    public double Y;
    public double Z;

    public Point3Data()
    { }

    public Point3Data(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}
