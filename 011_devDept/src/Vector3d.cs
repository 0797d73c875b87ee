internal sealed class Vector3d : object
{
    private double x;

    private double y;

    private double z;

    public Vector3d()
    {
    }

    public double GetX()
    {
        return this.x;
    }

    public void SetX(double value)
    {
        this.x = value;
    }

    public double GetY()
    {
        return this.y;
    }

    public void SetY(double value)
    {
        this.y = value;
    }

    public double GetZ()
    {
        return this.z;
    }

    public void SetZ(double value)
    {
        this.z = value;
    }

    public static Vector3d Create()
    {
        return new Vector3d();
    }
}
