/// <summary>
/// Interpolates a scalar from local coordinates and corner values: linearly on a segment, a
/// triangle and a tetrahedron, and bilinearly on a quad.
/// </summary>
internal static class Interpolation
{
	public static double Interpolate(double t, double p0, double p1)
	{
		return (p0 + t * (p1 - p0));
	}

	public static double Interpolate(double u, double v, double p0, double p1, double p2)
	{
		return (p2 + (u * (p0 - p2) + v * (p1 - p2)));
	}

	public static double Interpolate(double u, double v, double p0, double p1, double p2, double p3)
	{
		// Quad coordinates run from -1 to 1 and are shifted to 0..1 here, so (-1,-1) returns p0
		// and (1,1) returns p2.
		u = (0.5 * (u + 1.0));
		v = (0.5 * (v + 1.0));
		double lower = p0 + u * (p1 - p0);
		double upper = p3 + u * (p2 - p3);
		return (lower + v * (upper - lower));
	}

	public static double Interpolate(double u, double v, double w, double p0, double p1, double p2, double p3)
	{
		return (p3 + (u * (p0 - p3) + (v * (p1 - p3) + w * (p2 - p3))));
	}
}
