internal sealed class MagnitudeCalculator {

	public MagnitudeCalculator() {
	}

	/// <summary>
	/// Scaling by the larger magnitude keeps the squared ratio at most 1, so large inputs don't
	/// overflow and small ones don't underflow; 3 and 4 give 4·√(1 + 0.5625) = 5.
	/// </summary>
	public double Hypot(double a, double b) {
		double c = 0;
		double d = 0;
		double e = 0;
		double f = 0;
		double g = System.Math.Abs(a);
		e = System.Math.Abs(b);
		d = System.Math.Max(g, e);
		f = System.Math.Min(g, e);

		// Also covers both inputs being zero, which would otherwise divide 0 by 0.
		if (f == 0) {
			c = d;
		} else {
			c = d * System.Math.Sqrt(1 + (System.Math.Pow(f / d, 2)));
		}

		return c;
	}

}
