using System;
using System.Numerics;

/// <summary>
/// Plane predicates for the triangulators: orientation of three points, the in-circle test of four,
/// and circumcentres. The two tests are first computed in doubles; when the result is too close to
/// zero for its sign to be trusted, it is recomputed exactly from the binary values of the
/// coordinates, so collinear and cocircular inputs give exactly 0.
/// </summary>
internal sealed class StrategyFactory : IPointGeometry
{
    private static readonly StrategyFactory shared = new StrategyFactory();

    // Error bounds of the double evaluations (relative to the sum of the magnitudes of their terms).
    private static readonly double Epsilon = Math.Pow(2.0, -53);
    private static readonly double OrientationBound = (3.0 + 16.0 * Epsilon) * Epsilon;
    private static readonly double InCircleBound = (10.0 + 96.0 * Epsilon) * Epsilon;

    public StrategyFactory()
    {
    }

    /// <summary>The instance every triangulation shares by default.</summary>
    public static StrategyFactory Create()
    {
        return shared;
    }

    /// <summary>
    /// Twice the signed area of first, second, third: positive when they turn counterclockwise,
    /// negative when clockwise, 0 when collinear.
    /// </summary>
    public double TriangleArea(PlanePoint first, PlanePoint second, PlanePoint third)
    {
        double left = (first.X - third.X) * (second.Y - third.Y);
        double right = (first.Y - third.Y) * (second.X - third.X);
        double det = left - right;
        double bound = OrientationBound * (Math.Abs(left) + Math.Abs(right));
        if (det > bound || -det > bound)
        {
            return det;
        }
        return ExactSign(ExactOrientation(first, second, third), det);
    }

    /// <summary>
    /// Positive when fourth lies inside the circle through first, second, third (taken
    /// counterclockwise), negative outside, 0 on it.
    /// </summary>
    public double InCircle(PlanePoint first, PlanePoint second, PlanePoint third, PlanePoint fourth)
    {
        double adx = first.X - fourth.X, ady = first.Y - fourth.Y;
        double bdx = second.X - fourth.X, bdy = second.Y - fourth.Y;
        double cdx = third.X - fourth.X, cdy = third.Y - fourth.Y;
        double bc = bdx * cdy - cdx * bdy;
        double ca = cdx * ady - adx * cdy;
        double ab = adx * bdy - bdx * ady;
        double alift = adx * adx + ady * ady;
        double blift = bdx * bdx + bdy * bdy;
        double clift = cdx * cdx + cdy * cdy;
        double det = alift * bc + blift * ca + clift * ab;
        double permanent = (Math.Abs(bdx * cdy) + Math.Abs(cdx * bdy)) * alift
            + (Math.Abs(cdx * ady) + Math.Abs(adx * cdy)) * blift
            + (Math.Abs(adx * bdy) + Math.Abs(bdx * ady)) * clift;
        double bound = InCircleBound * permanent;
        if (det > bound || -det > bound)
        {
            return det;
        }
        return ExactSign(ExactInCircle(first, second, third, fourth), det);
    }

    /// <summary>
    /// Circumcentre of the triangle origin, destination, apex. u and v receive the centre's
    /// position in the triangle's own frame: it is origin + u (destination - origin) +
    /// v (apex - origin).
    /// </summary>
    public PlanePoint Project(PlanePoint origin, PlanePoint destination, PlanePoint apex, ref double u, ref double v)
    {
        return Project(origin, destination, apex, ref u, ref v, 0.0);
    }

    /// <summary>
    /// As the other overload; with a positive offset the centre is moved, when that brings it
    /// closer, to the off-centre of the shortest edge: the point on that edge's perpendicular
    /// bisector at offset times the edge length from its midpoint, on the triangle's side.
    /// </summary>
    public PlanePoint Project(PlanePoint origin, PlanePoint destination, PlanePoint apex, ref double u, ref double v, double offset)
    {
        double xdo = destination.X - origin.X, ydo = destination.Y - origin.Y;
        double xao = apex.X - origin.X, yao = apex.Y - origin.Y;
        double doLength = xdo * xdo + ydo * ydo;
        double aoLength = xao * xao + yao * yao;
        double daLength = (destination.X - apex.X) * (destination.X - apex.X) + (destination.Y - apex.Y) * (destination.Y - apex.Y);
        double denominator = 0.5 / TriangleArea(destination, apex, origin);
        double dx = (yao * doLength - ydo * aoLength) * denominator;
        double dy = (xdo * aoLength - xao * doLength) * denominator;

        if (offset > 0.0)
        {
            double ox, oy;
            if (doLength < aoLength && doLength < daLength)
            {
                ox = 0.5 * xdo - offset * ydo;
                oy = 0.5 * ydo + offset * xdo;
                if (ox * ox + oy * oy < dx * dx + dy * dy)
                {
                    dx = ox;
                    dy = oy;
                }
            }
            else if (aoLength < daLength)
            {
                ox = 0.5 * xao + offset * yao;
                oy = 0.5 * yao - offset * xao;
                if (ox * ox + oy * oy < dx * dx + dy * dy)
                {
                    dx = ox;
                    dy = oy;
                }
            }
            else
            {
                double xad = apex.X - destination.X, yad = apex.Y - destination.Y;
                ox = 0.5 * xad - offset * yad;
                oy = 0.5 * yad + offset * xad;
                if (ox * ox + oy * oy < (dx - xdo) * (dx - xdo) + (dy - ydo) * (dy - ydo))
                {
                    dx = xdo + ox;
                    dy = ydo + oy;
                }
            }
        }

        u = (yao * dx - xao * dy) * (2.0 * denominator);
        v = (xdo * dy - ydo * dx) * (2.0 * denominator);
        return new PlanePoint(origin.X + dx, origin.Y + dy);
    }

    /// <summary>
    /// The exact sign carried by a value of the same sign: the double estimate when it agrees,
    /// else the smallest double of that sign.
    /// </summary>
    private static double ExactSign(int sign, double estimate)
    {
        if (sign == 0)
        {
            return 0.0;
        }
        if (Math.Sign(estimate) == sign)
        {
            return estimate;
        }
        return sign * double.Epsilon;
    }

    private static int ExactOrientation(PlanePoint a, PlanePoint b, PlanePoint c)
    {
        int scale = CommonScale(a, b, c, null);
        BigInteger acx = Scaled(a.X, scale) - Scaled(c.X, scale), acy = Scaled(a.Y, scale) - Scaled(c.Y, scale);
        BigInteger bcx = Scaled(b.X, scale) - Scaled(c.X, scale), bcy = Scaled(b.Y, scale) - Scaled(c.Y, scale);
        return (acx * bcy - acy * bcx).Sign;
    }

    private static int ExactInCircle(PlanePoint a, PlanePoint b, PlanePoint c, PlanePoint d)
    {
        int scale = CommonScale(a, b, c, d);
        BigInteger dx = Scaled(d.X, scale), dy = Scaled(d.Y, scale);
        BigInteger adx = Scaled(a.X, scale) - dx, ady = Scaled(a.Y, scale) - dy;
        BigInteger bdx = Scaled(b.X, scale) - dx, bdy = Scaled(b.Y, scale) - dy;
        BigInteger cdx = Scaled(c.X, scale) - dx, cdy = Scaled(c.Y, scale) - dy;
        BigInteger det = (adx * adx + ady * ady) * (bdx * cdy - cdx * bdy)
            + (bdx * bdx + bdy * bdy) * (cdx * ady - adx * cdy)
            + (cdx * cdx + cdy * cdy) * (adx * bdy - bdx * ady);
        return det.Sign;
    }

    /// <summary>
    /// The smallest binary exponent among the coordinates, so that every coordinate is an integer
    /// multiple of 2^scale.
    /// </summary>
    private static int CommonScale(PlanePoint a, PlanePoint b, PlanePoint c, PlanePoint d)
    {
        int scale = int.MaxValue;
        scale = Math.Min(scale, Math.Min(Exponent(a.X), Exponent(a.Y)));
        scale = Math.Min(scale, Math.Min(Exponent(b.X), Exponent(b.Y)));
        scale = Math.Min(scale, Math.Min(Exponent(c.X), Exponent(c.Y)));
        if (d != null)
        {
            scale = Math.Min(scale, Math.Min(Exponent(d.X), Exponent(d.Y)));
        }
        return scale;
    }

    /// <summary>
    /// value = mantissa * 2^exponent with an integer mantissa; the exponent of 0 is taken as
    /// int.MaxValue so it never lowers the common scale.
    /// </summary>
    private static int Exponent(double value)
    {
        long bits = BitConverter.DoubleToInt64Bits(value);
        int exponent = (int)((bits >> 52) & 0x7FF);
        long mantissa = bits & 0xFFFFFFFFFFFFFL;
        if (exponent == 0 && mantissa == 0)
        {
            return int.MaxValue;
        }
        return exponent == 0 ? -1074 : exponent - 1075;
    }

    private static BigInteger Scaled(double value, int scale)
    {
        long bits = BitConverter.DoubleToInt64Bits(value);
        int exponent = (int)((bits >> 52) & 0x7FF);
        long mantissa = bits & 0xFFFFFFFFFFFFFL;
        if (exponent == 0 && mantissa == 0)
        {
            return BigInteger.Zero;
        }
        int power;
        if (exponent == 0)
        {
            power = -1074;
        }
        else
        {
            mantissa |= 1L << 52;
            power = exponent - 1075;
        }
        BigInteger result = new BigInteger(mantissa) << (power - scale);
        return bits < 0 ? -result : result;
    }
}
