/// <summary>
/// Reduces nb rows and columns of a symmetric matrix to tridiagonal form by an orthogonal
/// similarity transform and returns the matrix w that the caller needs to update the unreduced
/// part as A - V * W' - W * V'. With uplo upper the last nb columns are reduced, otherwise the
/// first nb. Elements are addressed 1-based as (row i, column j) at i + j * stride + shift.
/// </summary>
internal sealed class JacobianBuilder
{
	private Buffer3 buffer;
	private MatrixMultiplier multiplier;
	private Dispatcher2 dispatcher;
	private MatrixColumnScaler columnScaler;
	private TriangularMultiplier symmetricMultiplier;
	private StringMatcher matcher;
	private VectorMath2 vectorMath;

	public JacobianBuilder(Buffer3 buffer, MatrixMultiplier multiplier, Dispatcher2 dispatcher, MatrixColumnScaler columnScaler, TriangularMultiplier symmetricMultiplier, StringMatcher matcher, VectorMath2 vectorMath)
	{
		this.buffer = buffer;
		this.multiplier = multiplier;
		this.dispatcher = dispatcher;
		this.columnScaler = columnScaler;
		this.symmetricMultiplier = symmetricMultiplier;
		this.matcher = matcher;
		this.vectorMath = vectorMath;
	}

	/// <summary>
	/// The off-diagonal entries of the reduced part go to e and the reflector scales to tau; w is
	/// n × nb with leading dimension ldw.
	/// </summary>
	public void ReducePanel(string uplo, int n, int nb, ref double[] a, int aOffset, int lda, ref double[] e, int eOffset, ref double[] tau, int tauOffset, ref double[] w, int wOffset, int ldw)
	{
		int aShift = -1 - lda + aOffset;
		int eShift = -1 + eOffset;
		int tauShift = -1 + tauOffset;
		int wShift = -1 - ldw + wOffset;
		string noTranspose = StringResources.GetString(923160699);
		string transpose = StringResources.GetString(923160564);
		double alpha;
		if (n <= 0)
		{
			return;
		}
		uplo = uplo.Substring(0, 1);
		if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912)))
		{
			// The last nb columns, from n down to n - nb + 1; column i of A is paired with column
			// iw of w.
			for (int i = n; i >= n - nb + 1; i--)
			{
				int iw = i - n + nb;
				if (i < n)
				{
					// Brings column i up to date with the reflectors already applied.
					multiplier.Multiply(noTranspose, i, n - i, -1.0, a, 1 + (i + 1) * lda + aShift, lda, w, i + (iw + 1) * ldw + wShift, ldw, 1.0, ref a, 1 + i * lda + aShift, 1);
					multiplier.Multiply(noTranspose, i, n - i, -1.0, w, 1 + (iw + 1) * ldw + wShift, ldw, a, i + (i + 1) * lda + aShift, lda, 1.0, ref a, 1 + i * lda + aShift, 1);
				}
				if (i > 1)
				{
					// The reflector annihilates a(1:i-2, i); its leading entry is set to 1 while
					// column iw of w is formed.
					dispatcher.GenerateReflector(i - 1, ref a[i - 1 + i * lda + aShift], ref a, 1 + i * lda + aShift, 1, ref tau[i - 1 + tauShift]);
					e[i - 1 + eShift] = a[i - 1 + i * lda + aShift];
					a[i - 1 + i * lda + aShift] = 1.0;
					symmetricMultiplier.MultiplySymmetricBand(uplo, i - 1, 1.0, a, aOffset, lda, a, 1 + i * lda + aShift, 1, 0.0, ref w, 1 + iw * ldw + wShift, 1);
					if (i < n)
					{
						multiplier.Multiply(transpose, i - 1, n - i, 1.0, w, 1 + (iw + 1) * ldw + wShift, ldw, a, 1 + i * lda + aShift, 1, 0.0, ref w, i + 1 + iw * ldw + wShift, 1);
						multiplier.Multiply(noTranspose, i - 1, n - i, -1.0, a, 1 + (i + 1) * lda + aShift, lda, w, i + 1 + iw * ldw + wShift, 1, 1.0, ref w, 1 + iw * ldw + wShift, 1);
						multiplier.Multiply(transpose, i - 1, n - i, 1.0, a, 1 + (i + 1) * lda + aShift, lda, a, 1 + i * lda + aShift, 1, 0.0, ref w, i + 1 + iw * ldw + wShift, 1);
						multiplier.Multiply(noTranspose, i - 1, n - i, -1.0, w, 1 + (iw + 1) * ldw + wShift, ldw, w, i + 1 + iw * ldw + wShift, 1, 1.0, ref w, 1 + iw * ldw + wShift, 1);
					}
					columnScaler.ScaleColumns(i - 1, tau[i - 1 + tauShift], ref w, 1 + iw * ldw + wShift, 1);
					alpha = -0.5 * tau[i - 1 + tauShift] * vectorMath.DotProduct(i - 1, w, 1 + iw * ldw + wShift, 1, a, 1 + i * lda + aShift, 1);
					buffer.Apply(i - 1, alpha, a, 1 + i * lda + aShift, 1, ref w, 1 + iw * ldw + wShift, 1);
				}
			}
			return;
		}
		// The first nb columns; column i of A is paired with column i of w.
		for (int i = 1; i <= nb; i++)
		{
			multiplier.Multiply(noTranspose, n - i + 1, i - 1, -1.0, a, i + lda + aShift, lda, w, i + ldw + wShift, ldw, 1.0, ref a, i + i * lda + aShift, 1);
			multiplier.Multiply(noTranspose, n - i + 1, i - 1, -1.0, w, i + ldw + wShift, ldw, a, i + lda + aShift, lda, 1.0, ref a, i + i * lda + aShift, 1);
			if (i < n)
			{
				// The reflector annihilates a(i+2:n, i).
				dispatcher.GenerateReflector(n - i, ref a[i + 1 + i * lda + aShift], ref a, System.Math.Min(i + 2, n) + i * lda + aShift, 1, ref tau[i + tauShift]);
				e[i + eShift] = a[i + 1 + i * lda + aShift];
				a[i + 1 + i * lda + aShift] = 1.0;
				symmetricMultiplier.MultiplySymmetricBand(uplo, n - i, 1.0, a, i + 1 + (i + 1) * lda + aShift, lda, a, i + 1 + i * lda + aShift, 1, 0.0, ref w, i + 1 + i * ldw + wShift, 1);
				multiplier.Multiply(transpose, n - i, i - 1, 1.0, w, i + 1 + ldw + wShift, ldw, a, i + 1 + i * lda + aShift, 1, 0.0, ref w, 1 + i * ldw + wShift, 1);
				multiplier.Multiply(noTranspose, n - i, i - 1, -1.0, a, i + 1 + lda + aShift, lda, w, 1 + i * ldw + wShift, 1, 1.0, ref w, i + 1 + i * ldw + wShift, 1);
				multiplier.Multiply(transpose, n - i, i - 1, 1.0, a, i + 1 + lda + aShift, lda, a, i + 1 + i * lda + aShift, 1, 0.0, ref w, 1 + i * ldw + wShift, 1);
				multiplier.Multiply(noTranspose, n - i, i - 1, -1.0, w, i + 1 + ldw + wShift, ldw, w, 1 + i * ldw + wShift, 1, 1.0, ref w, i + 1 + i * ldw + wShift, 1);
				columnScaler.ScaleColumns(n - i, tau[i + tauShift], ref w, i + 1 + i * ldw + wShift, 1);
				alpha = -0.5 * tau[i + tauShift] * vectorMath.DotProduct(n - i, w, i + 1 + i * ldw + wShift, 1, a, i + 1 + i * lda + aShift, 1);
				buffer.Apply(n - i, alpha, a, i + 1 + i * lda + aShift, 1, ref w, i + 1 + i * ldw + wShift, 1);
			}
		}
	}
}
