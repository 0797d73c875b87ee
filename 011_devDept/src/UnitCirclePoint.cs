/*
 * Stores a direction as a cosine, a sine and an Angle. Angle is not in radians: it is a parameter
 * from 0 to 4 along the diamond |cos| + |sin| = 1. Setting Angle rebuilds Cos and Sin, while the
 * two-value constructor leaves Angle at 0.
 */
using System;

internal sealed class UnitCirclePoint
{
    public double Cos;
    public double Sin;
    public double Angle;
    public UnitCirclePoint()
    {
    }
    public UnitCirclePoint(double angle)
    {
        Angle = angle;
        UpdateFromAngle();
    }
    public UnitCirclePoint(double cos, double sin)
    {
        Cos = cos;
        Sin = sin;
    }
    public void SetAngle(double angle)
    {
        Angle = angle;
        UpdateFromAngle();
    }
    public UnitCirclePoint CopyFrom(UnitCirclePoint other)
    {
        Cos = other.Cos;
        Sin = other.Sin;
        Angle = other.Angle;
        return this;
    }
    public bool IsUnit()
    {
        if (NumericHelpers.IsNearZero(Cos * Cos + Sin * Sin - 1.0))
        {
            return true;
        }
        return false;
    }
    public override string ToString()
    {
        return StringResources.GetString(923163388) + Cos.ToString() + StringResources.GetString(922952906) + Sin.ToString() + StringResources.GetString(923163380);
    }
    /// <summary>
    /// Wraps the value into [0, 4], then walks the diamond through (1,0), (0,1), (-1,0) and (0,-1)
    /// at 0, 1, 2 and 3, back to (1,0) at 4, and normalizes the result. Example: 0.5 gives (0.5,
    /// 0.5), scaled to about (0.707, 0.707).
    /// </summary>
    private void UpdateFromAngle()
    {
        double value = Angle;
        while (value > 4.0)
        {
            value -= 4.0;
        }
        while (value < 0.0)
        {
            value += 4.0;
        }
        Cos = ((value < 2.0) ? (1.0 - value) : (value - 3.0));
        Sin = ((value < 3.0) ? ((value > 1.0) ? (2.0 - value) : value) : (value - 4.0));
        double length = Math.Sqrt(Cos * Cos + Sin * Sin);
        if (length != 0.0)
        {
            Cos /= length;
            Sin /= length;
        }
    }
}
