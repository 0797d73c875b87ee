/// <summary>
/// Applies a sequence of plane rotations to a rows × columns matrix, from the left (P * A, P of
/// order rows) or the right (A * P', P of order columns). Rotation k has cosine c[k] and sine s[k]
/// and acts on the planes (k, k + 1) for a variable pivot, (1, k + 1) for a top pivot or
/// (k, last) for a bottom pivot; direct says whether P = P(z-1) * ... * P(1) (forward) or the
/// reverse product (backward). Indices are 1-based through the offsets.
/// </summary>
internal sealed class SolverHelper
{
	private StringMatcher matcher;
	private ErrorLog errorLog;

	public SolverHelper(StringMatcher matcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public void ApplyPlaneRotations(string side, string pivot, string direct, int rows, int columns, double[] c, int cOffset, double[] s, int sOffset, ref double[] a, int aOffset, int lda)
	{
		int aShift = -1 - lda + aOffset;
		int cShift = -1 + cOffset;
		int sShift = -1 + sOffset;
		int info = 0;
		side = side.Substring(0, 1);
		pivot = pivot.Substring(0, 1);
		direct = direct.Substring(0, 1);
		bool left = matcher.IsSameInitial(side, StringResources.GetString(923160904));
		bool variable = matcher.IsSameInitial(pivot, StringResources.GetString(923160813));
		bool top = matcher.IsSameInitial(pivot, StringResources.GetString(923160620));
		bool bottom = matcher.IsSameInitial(pivot, StringResources.GetString(923160805));
		bool forward = matcher.IsSameInitial(direct, StringResources.GetString(923160757));
		if (!left && !matcher.IsSameInitial(side, StringResources.GetString(923160765)))
		{
			info = 1;
		}
		else if (!variable && !top && !bottom)
		{
			info = 2;
		}
		else if (!forward && !matcher.IsSameInitial(direct, StringResources.GetString(923160805)))
		{
			info = 3;
		}
		else if (rows < 0)
		{
			info = 4;
		}
		else if (columns < 0)
		{
			info = 5;
		}
		else if (lda < System.Math.Max(1, rows))
		{
			info = 9;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(nameof(SolverHelper), info);
			return;
		}
		if (rows == 0 || columns == 0)
		{
			return;
		}
		// order is the size of P; the rotations run over the other dimension.
		int order = left ? rows : columns;
		int length = left ? columns : rows;
		for (int step = 1; step <= order - 1; step++)
		{
			int j = forward ? step : order - step;
			// Rotation j acts on the plane (first, second); for the top pivot it is rotation j - 1
			// on (1, j), taken with j running 2 .. order.
			int k = top ? j + 1 : j;
			double cosine = c[j + cShift];
			double sine = s[j + sShift];
			if (cosine == 1.0 && sine == 0.0)
			{
				continue;
			}
			for (int i = 1; i <= length; i++)
			{
				int first, second;
				if (variable)
				{
					first = j;
					second = j + 1;
				}
				else if (top)
				{
					first = 1;
					second = k;
				}
				else
				{
					first = j;
					second = order;
				}
				int p = left ? first + i * lda + aShift : i + first * lda + aShift;
				int q = left ? second + i * lda + aShift : i + second * lda + aShift;
				double temp;
				if (bottom)
				{
					temp = a[p];
					a[p] = sine * a[q] + cosine * temp;
					a[q] = cosine * a[q] - sine * temp;
				}
				else
				{
					temp = a[q];
					a[q] = cosine * temp - sine * a[p];
					a[p] = sine * temp + cosine * a[p];
				}
			}
		}
	}
}
