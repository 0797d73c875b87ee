/// <summary>
/// Axis-aligned box over Vector32 corners, grown point by point. A new or reset box is empty (Min
/// at +infinity, Max at -infinity), so the first point included sets both corners.
/// </summary>
internal sealed class Bounds32
{
    public Vector32 Min;

    public Vector32 Max;

    public Bounds32()
    {
        Reset();
    }

    public void Reset()
    {
        Min = new Vector32(double.MaxValue, double.MaxValue, double.MaxValue);
        Max = new Vector32(double.MinValue, double.MinValue, double.MinValue);
    }

    public void Include(Vector32 p)
    {
        if (p.X < Min.X) Min.X = p.X;
        if (p.Y < Min.Y) Min.Y = p.Y;
        if (p.Z < Min.Z) Min.Z = p.Z;
        if (p.X > Max.X) Max.X = p.X;
        if (p.Y > Max.Y) Max.Y = p.Y;
        if (p.Z > Max.Z) Max.Z = p.Z;
    }

    public void Include(Vector32 first, Vector32 second, Vector32 third)
    {
        Include(first);
        Include(second);
        Include(third);
    }
}
