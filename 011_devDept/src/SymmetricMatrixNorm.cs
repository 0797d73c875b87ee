/*
 * Computes a norm of a symmetric matrix while reading only the triangle selected by uplo. Work
 * serves as per-row scratch for the one-norm, and SumOfSquaresHelper accumulates the Frobenius
 * norm.
 */
using devDept.Geometry;

internal sealed class SymmetricMatrixNorm {

	#region Fields

	private SumOfSquaresHelper sumOfSquares;

	private StringMatcher matcher;

	#endregion

	#region Constructors

	public SymmetricMatrixNorm(SumOfSquaresHelper clsSLAP, StringMatcher clsLSAME) {
		this.sumOfSquares = clsSLAP;
		this.matcher = clsLSAME;
	}

	public SymmetricMatrixNorm() {
		SumOfSquaresHelper clsSLAP = new SumOfSquaresHelper();
		StringMatcher clsLSAME = new StringMatcher();

		this.sumOfSquares = clsSLAP;
		this.matcher = clsLSAME;
	}

	#endregion

	#region Methods

	// DLANSY: returns the value of the 1-norm, or the Frobenius norm, or // the infinity norm, or the element of largest absolute value  of a real symmetric matrix A. 
	public double Compute(string norm, string uplo, int n, double[] A, int lda, int mda, ref double[] Work, int mya) {
		int I, J;
		double Value = 0; I = 0; double Sum = 0, Absa = 0;
		double Scale = 0, Ssq = 0; int ImA; int ImW;
		// Here lda is the starting offset into A and mda the column stride, so element (i, j) is
		// A[i + j*mda + ImA], and mya is the offset into Work. An unrecognised norm selector
		// leaves the result 0.
		ImA = -1 - mda + lda; ImW = -1 + mya; norm = norm.Substring(0, 1); uplo = uplo.Substring(0, 1);
		if (n == 0) { Value = 0; } else if (matcher.IsSameInitial(norm, StringResources.GetString(923160843))) {
			// FIND MAX(ABS(A(I,J)))
			Value = 0; if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912))) {
				// A IS UPPER TRIANGULAR
				for (J = 1; J <= n; J++) for (I = 1; I <= J; I++) Value = System.Math.Max(Value, System.Math.Abs(A[I + J * mda + ImA])); //  Loop End 
			} else {
				for (J = 1; J <= n; J++) for (I = J; I <= n; I++) Value = System.Math.Max(Value, System.Math.Abs(A[I + J * mda + ImA])); //  Loop End 
			}
		} else if (matcher.IsSameInitial(norm, StringResources.GetString(923160880)) || matcher.IsSameInitial(norm, StringResources.GetString(923160728)) || norm == StringResources.GetString(923159821)) {
			// FIND NORM 1(A).
			Value = 0; if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912))) {
				// A IS UPPER TRIANGULAR
				for (J = 1; J <= n; J++) {
					// Each off-diagonal A(i, j) adds to column j's Sum and to row i's Work entry,
					// which stands for its mirrored twin. Work needs no clearing here, because row
					// i is assigned at j = i before any later column adds to it.
					Sum = 0;
					for (I = 1; I <= J - 1; I++) {
						Absa = System.Math.Abs(A[I + J * mda + ImA]); Sum = Sum + Absa; Work[I + ImW] = Work[I + ImW] + Absa;
					}
					Work[J + ImW] = Sum + System.Math.Abs(A[J + J * mda + ImA]);
				}
				for (I = 1; I <= n; I++) Value = System.Math.Max(Value, Work[I + ImW]); //  Loop End 
			} else {
				//  LOWER TRIANGLE.
				for (I = 1; I <= n; I++) Work[I + ImW] = 0; for (J = 1; J <= n; J++) {
					// In the lower triangle, rows below j receive additions before their own pass.
					// Work is therefore zeroed first, and each column's total starts from what
					// earlier columns left. Because the matrix is symmetric, these column sums
					// also give the infinity norm.
					Sum = Work[J + ImW] + System.Math.Abs(A[J + J * mda + ImA]);
					for (I = J + 1; I <= n; I++) {
						Absa = System.Math.Abs(A[I + J * mda + ImA]); Sum = Sum + Absa; Work[I + ImW] = Work[I + ImW] + Absa;
					}
					Value = System.Math.Max(Value, Sum);
				}
			}
		} else if (matcher.IsSameInitial(norm, StringResources.GetString(923160757)) || matcher.IsSameInitial(norm, StringResources.GetString(923160749))) {
			// FIND NORM_F (A).
			Scale = 0; Ssq = 1;
			if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912))) {
				for (J = 2; J <= n; J++) sumOfSquares.AccumulateSumOfSquares(J - 1, A, 1 + J * mda + ImA, 1, ref Scale, ref Ssq); //  Loop End 
			} else {
				for (J = 1; J <= n - 1; J++) sumOfSquares.AccumulateSumOfSquares(n - J, A, J + 1 + J * mda + ImA, 1, ref Scale, ref Ssq); //  Loop End 
			}
			// Doubling counts each off-diagonal square twice, once for each triangle, before the
			// diagonal is added with stride mda + 1, starting from the (1, 1) element at offset
			// lda. An off-diagonal 2 thus adds 8 rather than 4.
			Ssq = 2 * Ssq; sumOfSquares.AccumulateSumOfSquares(n, A, lda, mda + 1, ref Scale, ref Ssq);
			Value = Scale * System.Math.Sqrt(Ssq);
		}
		return Value;
	}

	#endregion
}
