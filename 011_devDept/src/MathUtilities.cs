internal static class MathUtilities {

	/// <summary>
	/// Cofactor expansion along column 0 of the 3×3 matrix.
	/// </summary>
	public static double Determinant3x3(Matrix2 a) {
		double b = a.Get(1, 1);
		double c = a.Get(0, 1);
		double d = a.Get(2, 1);
		double e = a.Get(2, 2);
		double f = a.Get(1, 2);
		double g = a.Get(0, 2);
		return (((a.Get(0, 0) * ((b * e) - (d * f))) - (a.Get(1, 0) * ((c * e) - (d * g)))) + (a.Get(2, 0) * ((c * f) - (b * g))));
	}

	public static uint MaxDepth(PixelGrid a) {
		uint b = 0;

		if (a.HasContiguousRows()) {
			b = VectorMath.Min(a);
		} else {
			MathUtilities.UpdateMaxDepth(a, ref b);
		}

		return b;
	}

	public static void UpdateMaxDepth(PixelGrid a, ref uint b) {
		for (uint c = a.GetBaseOffset(); c < a.GetEndOffset(); c++) {
			uint d = MathUtilities.MaxDepth(a);
			b = System.Math.Max(b, d);
		}

	}

}
