/*
 * Quarter-turn rotation value. The constructor normalizes the angle and accepts only 0, 90, 180 or
 * 270; equality, hash and text all use the stored degrees.
 */
using System;
using System.Globalization;

namespace RawGeometry;

internal readonly struct Rotation : IEquatable<Rotation>
{
    private readonly int degrees;

    public Rotation(int degrees)
    {
        // 360 is added only once, so -90 becomes 270 but -450 becomes -90 and throws. Values of
        // 360 and above drop by 360 until they are below it, so 450 gives 90.
        if (degrees < 0)
        {
            degrees = 360 + degrees;
        }

        while (degrees >= 360)
        {
            degrees -= 360;
        }

        switch (degrees)
        {
            case 0:
            case 90:
            case 180:
            case 270:
                this.degrees = degrees;
                return;
        }

        throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984730179), string.Format(ResourceStrings.GetString(984730228), degrees));
    }

    public int GetDegrees()
    {
        return degrees;
    }

    public bool SwapsAxes()
    {
        // True for the two odd quarter turns, 90 and 270.
        return GetDegrees() == 90 || GetDegrees() == 270;
    }

    public decimal ToRadians()
    {
        // Returns the negated angle, so 90 gives -π/2. The default branch only serves values the
        // constructor rejects, since default(Rotation) holds 0.
        switch (GetDegrees())
        {
            case 0:
                return decimal.Zero;
            case 90:
                return -1.5707963267949m;
            case 180:
                return -3.14159265358979m;
            case 270:
                return -4.71238898038469m;
            default:
                throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984730112), GetDegrees()));
        }
    }

    public override int GetHashCode()
    {
        return GetDegrees().GetHashCode();
    }

    public override string ToString()
    {
        return GetDegrees().ToString(CultureInfo.InvariantCulture);
    }

    public override bool Equals(object obj)
    {
        if (obj is Rotation)
        {
            Rotation other = (Rotation)obj;
            return Equals(other);
        }

        return false;
    }

    public bool Equals(Rotation other)
    {
        return GetDegrees() == other.GetDegrees();
    }

    public static bool operator ==(Rotation left, Rotation right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Rotation left, Rotation right)
    {
        return !(left == right);
    }
}
