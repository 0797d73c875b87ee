/// <summary>
/// Reduces the first nb rows and columns of a rows × cols matrix to upper (rows ≥ cols) or lower
/// bidiagonal form by the reflectors Q(i) and P(i), and returns the panels x (rows × nb) and y
/// (cols × nb) that the caller needs to update the unreduced part as A - V * Y' - X * U'. Elements
/// are addressed 1-based as (row i, column j) at i + j * stride + shift.
/// </summary>
internal sealed class PanelSolver
{
	private MatrixMultiplier multiplier;
	private Dispatcher2 dispatcher;
	private MatrixColumnScaler columnScaler;

	public PanelSolver(MatrixMultiplier multiplier, Dispatcher2 dispatcher, MatrixColumnScaler columnScaler)
	{
		this.multiplier = multiplier;
		this.dispatcher = dispatcher;
		this.columnScaler = columnScaler;
	}

	public void SolvePanel(int rows, int cols, int nb, ref double[] a, int aOffset, int lda, ref double[] d, int dOffset, ref double[] e, int eOffset, ref double[] tauQ, int tauQOffset, ref double[] tauP, int tauPOffset, ref double[] x, int xOffset, int ldx, ref double[] y, int yOffset, int ldy)
	{
		int aS = -1 - lda + aOffset;
		int xS = -1 - ldx + xOffset;
		int yS = -1 - ldy + yOffset;
		int dS = -1 + dOffset;
		int eS = -1 + eOffset;
		int qS = -1 + tauQOffset;
		int pS = -1 + tauPOffset;
		string n = StringResources.GetString(923160699);
		string t = StringResources.GetString(923160564);
		if (rows <= 0 || cols <= 0)
		{
			return;
		}
		if (rows >= cols)
		{
			for (int i = 1; i <= nb; i++)
			{
				// Column i is brought up to date, then Q(i) annihilates a(i+1:rows, i).
				multiplier.Multiply(n, rows - i + 1, i - 1, -1.0, a, i + lda + aS, lda, y, i + ldy + yS, ldy, 1.0, ref a, i + i * lda + aS, 1);
				multiplier.Multiply(n, rows - i + 1, i - 1, -1.0, x, i + ldx + xS, ldx, a, 1 + i * lda + aS, 1, 1.0, ref a, i + i * lda + aS, 1);
				dispatcher.GenerateReflector(rows - i + 1, ref a[i + i * lda + aS], ref a, System.Math.Min(i + 1, rows) + i * lda + aS, 1, ref tauQ[i + qS]);
				d[i + dS] = a[i + i * lda + aS];
				if (i < cols)
				{
					a[i + i * lda + aS] = 1.0;
					// y(i+1:cols, i)
					multiplier.Multiply(t, rows - i + 1, cols - i, 1.0, a, i + (i + 1) * lda + aS, lda, a, i + i * lda + aS, 1, 0.0, ref y, i + 1 + i * ldy + yS, 1);
					multiplier.Multiply(t, rows - i + 1, i - 1, 1.0, a, i + lda + aS, lda, a, i + i * lda + aS, 1, 0.0, ref y, 1 + i * ldy + yS, 1);
					multiplier.Multiply(n, cols - i, i - 1, -1.0, y, i + 1 + ldy + yS, ldy, y, 1 + i * ldy + yS, 1, 1.0, ref y, i + 1 + i * ldy + yS, 1);
					multiplier.Multiply(t, rows - i + 1, i - 1, 1.0, x, i + ldx + xS, ldx, a, i + i * lda + aS, 1, 0.0, ref y, 1 + i * ldy + yS, 1);
					multiplier.Multiply(t, i - 1, cols - i, -1.0, a, 1 + (i + 1) * lda + aS, lda, y, 1 + i * ldy + yS, 1, 1.0, ref y, i + 1 + i * ldy + yS, 1);
					columnScaler.ScaleColumns(cols - i, tauQ[i + qS], ref y, i + 1 + i * ldy + yS, 1);
					// Row i is brought up to date, then P(i) annihilates a(i, i+2:cols).
					multiplier.Multiply(n, cols - i, i, -1.0, y, i + 1 + ldy + yS, ldy, a, i + lda + aS, lda, 1.0, ref a, i + (i + 1) * lda + aS, lda);
					multiplier.Multiply(t, i - 1, cols - i, -1.0, a, 1 + (i + 1) * lda + aS, lda, x, i + ldx + xS, ldx, 1.0, ref a, i + (i + 1) * lda + aS, lda);
					dispatcher.GenerateReflector(cols - i, ref a[i + (i + 1) * lda + aS], ref a, i + System.Math.Min(i + 2, cols) * lda + aS, lda, ref tauP[i + pS]);
					e[i + eS] = a[i + (i + 1) * lda + aS];
					a[i + (i + 1) * lda + aS] = 1.0;
					// x(i+1:rows, i)
					multiplier.Multiply(n, rows - i, cols - i, 1.0, a, i + 1 + (i + 1) * lda + aS, lda, a, i + (i + 1) * lda + aS, lda, 0.0, ref x, i + 1 + i * ldx + xS, 1);
					multiplier.Multiply(t, cols - i, i, 1.0, y, i + 1 + ldy + yS, ldy, a, i + (i + 1) * lda + aS, lda, 0.0, ref x, 1 + i * ldx + xS, 1);
					multiplier.Multiply(n, rows - i, i, -1.0, a, i + 1 + lda + aS, lda, x, 1 + i * ldx + xS, 1, 1.0, ref x, i + 1 + i * ldx + xS, 1);
					multiplier.Multiply(n, i - 1, cols - i, 1.0, a, 1 + (i + 1) * lda + aS, lda, a, i + (i + 1) * lda + aS, lda, 0.0, ref x, 1 + i * ldx + xS, 1);
					multiplier.Multiply(n, rows - i, i - 1, -1.0, x, i + 1 + ldx + xS, ldx, x, 1 + i * ldx + xS, 1, 1.0, ref x, i + 1 + i * ldx + xS, 1);
					columnScaler.ScaleColumns(rows - i, tauP[i + pS], ref x, i + 1 + i * ldx + xS, 1);
				}
			}
			return;
		}
		for (int i = 1; i <= nb; i++)
		{
			// Row i is brought up to date, then P(i) annihilates a(i, i+1:cols).
			multiplier.Multiply(n, cols - i + 1, i - 1, -1.0, y, i + ldy + yS, ldy, a, i + lda + aS, lda, 1.0, ref a, i + i * lda + aS, lda);
			multiplier.Multiply(t, i - 1, cols - i + 1, -1.0, a, 1 + i * lda + aS, lda, x, i + ldx + xS, ldx, 1.0, ref a, i + i * lda + aS, lda);
			dispatcher.GenerateReflector(cols - i + 1, ref a[i + i * lda + aS], ref a, i + System.Math.Min(i + 1, cols) * lda + aS, lda, ref tauP[i + pS]);
			d[i + dS] = a[i + i * lda + aS];
			if (i < rows)
			{
				a[i + i * lda + aS] = 1.0;
				// x(i+1:rows, i)
				multiplier.Multiply(n, rows - i, cols - i + 1, 1.0, a, i + 1 + i * lda + aS, lda, a, i + i * lda + aS, lda, 0.0, ref x, i + 1 + i * ldx + xS, 1);
				multiplier.Multiply(t, cols - i + 1, i - 1, 1.0, y, i + ldy + yS, ldy, a, i + i * lda + aS, lda, 0.0, ref x, 1 + i * ldx + xS, 1);
				multiplier.Multiply(n, rows - i, i - 1, -1.0, a, i + 1 + lda + aS, lda, x, 1 + i * ldx + xS, 1, 1.0, ref x, i + 1 + i * ldx + xS, 1);
				multiplier.Multiply(n, i - 1, cols - i + 1, 1.0, a, 1 + i * lda + aS, lda, a, i + i * lda + aS, lda, 0.0, ref x, 1 + i * ldx + xS, 1);
				multiplier.Multiply(n, rows - i, i - 1, -1.0, x, i + 1 + ldx + xS, ldx, x, 1 + i * ldx + xS, 1, 1.0, ref x, i + 1 + i * ldx + xS, 1);
				columnScaler.ScaleColumns(rows - i, tauP[i + pS], ref x, i + 1 + i * ldx + xS, 1);
				// Column i is brought up to date, then Q(i) annihilates a(i+2:rows, i).
				multiplier.Multiply(n, rows - i, i - 1, -1.0, a, i + 1 + lda + aS, lda, y, i + ldy + yS, ldy, 1.0, ref a, i + 1 + i * lda + aS, 1);
				multiplier.Multiply(n, rows - i, i, -1.0, x, i + 1 + ldx + xS, ldx, a, 1 + i * lda + aS, 1, 1.0, ref a, i + 1 + i * lda + aS, 1);
				dispatcher.GenerateReflector(rows - i, ref a[i + 1 + i * lda + aS], ref a, System.Math.Min(i + 2, rows) + i * lda + aS, 1, ref tauQ[i + qS]);
				e[i + eS] = a[i + 1 + i * lda + aS];
				a[i + 1 + i * lda + aS] = 1.0;
				// y(i+1:cols, i)
				multiplier.Multiply(t, rows - i, cols - i, 1.0, a, i + 1 + (i + 1) * lda + aS, lda, a, i + 1 + i * lda + aS, 1, 0.0, ref y, i + 1 + i * ldy + yS, 1);
				multiplier.Multiply(t, rows - i, i - 1, 1.0, a, i + 1 + lda + aS, lda, a, i + 1 + i * lda + aS, 1, 0.0, ref y, 1 + i * ldy + yS, 1);
				multiplier.Multiply(n, cols - i, i - 1, -1.0, y, i + 1 + ldy + yS, ldy, y, 1 + i * ldy + yS, 1, 1.0, ref y, i + 1 + i * ldy + yS, 1);
				multiplier.Multiply(t, rows - i, i, 1.0, x, i + 1 + ldx + xS, ldx, a, i + 1 + i * lda + aS, 1, 0.0, ref y, 1 + i * ldy + yS, 1);
				multiplier.Multiply(t, i, cols - i, -1.0, a, 1 + (i + 1) * lda + aS, lda, y, 1 + i * ldy + yS, 1, 1.0, ref y, i + 1 + i * ldy + yS, 1);
				columnScaler.ScaleColumns(cols - i, tauQ[i + qS], ref y, i + 1 + i * ldy + yS, 1);
			}
		}
	}
}
