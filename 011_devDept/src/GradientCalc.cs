/*
 * Multiplies a matrix B in place by a triangular matrix A from the left or right, optionally
 * transposed and scaled by alpha. Both matrices are held column-major in flat arrays addressed
 * through offsets. Option strings are compared by their initial through StringMatcher, and invalid
 * arguments are reported to ErrorLog before any element changes.
 */
using devDept.Geometry;

internal sealed class GradientCalc {

	#region Fields

	private StringMatcher matcher;

	private ErrorLog errorLog;

	#endregion

	#region Constructors

	public GradientCalc(StringMatcher clsLSAME, ErrorLog clsXERROR) {
		this.matcher = clsLSAME;
		this.errorLog = clsXERROR;
	}

	/// <summary>
	/// Creates its own StringMatcher and ErrorLog, so this instance shares neither with other
	/// objects.
	/// </summary>
	public GradientCalc() {
		StringMatcher clsLSAME = new StringMatcher();
		ErrorLog clsXERROR = new ErrorLog();
		this.matcher = clsLSAME;
		this.errorLog = clsXERROR;
	}

	#endregion

	#region Methods

	// DTRMM: performs one of the matrix-matrix operations // B := alpha * op(A) * B  or  B := alpha * B * op(A) // where A is a unit or non-unit, upper or lower triangular matrix. 
	public void Multiply(string side, string uplo, string transa, string diag, int m, int n, double alpha, double[] A, int offsetA, int lda, ref double[] B, int offsetB, int ldb) {
		int i = 0, k = 0, j = 0;
		double temp = 0;
		int ib = 0, imB, imA, ib2 = 0, info = 0;
		bool nounit = false, upper = false;
		bool lside = false;
		int ia = 0, ia2 = 0;
		int nrowa = 0;
		// These bases turn 1-based (i, j) into A[i + j*lda + imA] and B[i + j*ldb + imB].
		imA = -1 - lda + offsetA;
		imB = -1 - ldb + offsetB;
		// Only the first character of each option matters; an empty option string makes Substring
		// throw before validation.
		side = side.Substring(0, 1); uplo = uplo.Substring(0, 1); transa = transa.Substring(0, 1); diag = diag.Substring(0, 1);
		lside = matcher.IsSameInitial(side, StringResources.GetString(923160904));
		if (lside) {
			// A is m by m when it multiplies from the left and n by n from the right; nrowa is
			// that order and bounds lda.
			nrowa = m;
		} else {
			nrowa = n;
		}
		nounit = matcher.IsSameInitial(diag, StringResources.GetString(923160896));
		upper = matcher.IsSameInitial(uplo, StringResources.GetString(923160912));
		info = 0;
		if (!lside && !matcher.IsSameInitial(side, StringResources.GetString(923160765))) {
			// Info holds the position of the first bad argument, counting the parameters without
			// their offsets, so lda is 9 and ldb 11.
			info = 1;
		} else if (!upper && !matcher.IsSameInitial(uplo, StringResources.GetString(923160904))) {
			info = 2;
		} else if (!matcher.IsSameInitial(transa, StringResources.GetString(923160896)) && !matcher.IsSameInitial(transa, StringResources.GetString(923160620)) && !matcher.IsSameInitial(transa, StringResources.GetString(923160612))) {
			info = 3;
		} else if (!matcher.IsSameInitial(diag, StringResources.GetString(923160912)) && !matcher.IsSameInitial(diag, StringResources.GetString(923160896))) {
			info = 4;
		} else if (m < 0) {
			info = 5;
		} else if (n < 0) {
			info = 6;
		} else if (lda < System.Math.Max(1, nrowa)) {
			info = 9;
		} else if (ldb < System.Math.Max(1, m)) {
			info = 11;
		}
		if (info != 0) { errorLog.ReportIllegalValue(StringResources.GetString(923158746), info); return; }
		// QUICK RETURN IF POSSIBLE
		if (n == 0) return;
		// AND WHEN ALPHA EQUALS ZERO
		if (alpha == 0) {
			// With alpha zero, B is zeroed without reading A. An m of zero needs no quick return,
			// because every row loop is then empty.
			for (j = 1; j <= n; j++) {
				ib = j * ldb + imB;
				for (i = 1; i <= m; i++) B[i + ib] = 0; //  Loop End 
			}
			return;
		}
		if (lside) {
			if (matcher.IsSameInitial(transa, StringResources.GetString(923160896))) {
				// FORM B := ALPHA*A*B.
				if (upper) {
					// Rows above k are updated from column k of A before B(k, j) itself is
					// overwritten. Running k upward guarantees B(k, j) still holds its original
					// value when read, because earlier steps only wrote rows above it. Zero
					// entries are skipped, as they add nothing.
					for (j = 1; j <= n; j++) {
						for (k = 1; k <= m; k++) {
							if (B[k + j * ldb + imB] != 0) {
								temp = alpha * B[k + j * ldb + imB];
								ib = j * ldb + imB;
								ia = k * lda + imA;
								for (i = 1; i <= k - 1; i++) B[i + ib] += temp * A[i + ia]; //  Loop End 
								// When nounit is false the diagonal of A is taken as 1 and never
								// read.
								if (nounit) temp *= A[k + k * lda + imA];
								B[k + j * ldb + imB] = temp;
							}
						}
					}
				} else {
					for (j = 1; j <= n; j++) {
						// The lower form runs k downward for the same reason: earlier steps have
						// only written rows below k.
						for (k = m; k >= 1; k += -1) {
							if (B[k + j * ldb + imB] != 0) {
								temp = alpha * B[k + j * ldb + imB];
								B[k + j * ldb + imB] = temp;
								if (nounit) B[k + j * ldb + imB] *= A[k + k * lda + imA];
								ib = j * ldb + imB;
								ia = k * lda + imA;
								for (i = k + 1; i <= m; i++) B[i + ib] += temp * A[i + ia]; //  Loop End 
							}
						}
					}
				}
			} else {
				// FORM B := ALPHA*A'*B.
				if (upper) {
					for (j = 1; j <= n; j++) {
						ib = j * ldb + imB;
						// Row i is rebuilt from the rows above it, so i runs downward and those
						// rows are still unchanged when summed.
						for (i = m; i >= 1; i += -1) {
							temp = B[i + ib];
							if (nounit) temp *= A[i + i * lda + imA];
							ia2 = i * lda + imA;
							ib = j * ldb + imB;
							for (k = 1; k <= i - 1; k++) temp += A[k + ia2] * B[k + ib]; //  Loop End 
							B[i + ib] = alpha * temp;
						}
					}
				} else {
					for (j = 1; j <= n; j++) {
						ib = j * ldb + imB;
						// Here row i is rebuilt from the rows below it, so i runs upward.
						for (i = 1; i <= m; i++) {
							temp = B[i + ib];
							if (nounit) temp *= A[i + i * lda + imA];
							ia2 = i * lda + imA;
							ib = j * ldb + imB;
							for (k = i + 1; k <= m; k++) temp += A[k + ia2] * B[k + ib]; //  Loop End 
							B[i + ib] = alpha * temp;
						}
					}
				}
			}
		} else {
			if (matcher.IsSameInitial(transa, StringResources.GetString(923160896))) {
				// FORM B := ALPHA*B*A.
				if (upper) {
					// Column j is scaled, then adds alpha*A(k, j) times each column k < j. Running
					// j downward keeps those columns unmodified until their own turn.
					for (j = n; j >= 1; j += -1) {
						temp = alpha;
						if (nounit) temp *= A[j + j * lda + imA];
						ib = j * ldb + imB;
						for (i = 1; i <= m; i++) B[i + ib] *= temp; //  Loop End 
						for (k = 1; k <= j - 1; k++) {
							if (A[k + j * lda + imA] != 0) {
								temp = alpha * A[k + j * lda + imA];
								ib = j * ldb + imB;
								ib2 = k * ldb + imB;
								for (i = 1; i <= m; i++) B[i + ib] += temp * B[i + ib2]; //  Loop End 
							}
						}
					}
				} else {
					// The lower form reads columns k > j, so j runs upward.
					for (j = 1; j <= n; j++) {
						temp = alpha;
						if (nounit) temp *= A[j + j * lda + imA];
						ib = j * ldb + imB;
						for (i = 1; i <= m; i++) B[i + ib] *= temp; //  Loop End 
						for (k = j + 1; k <= n; k++) {
							if (A[k + j * lda + imA] != 0) {
								temp = alpha * A[k + j * lda + imA];
								ib = j * ldb + imB;
								ib2 = k * ldb + imB;
								for (i = 1; i <= m; i++) B[i + ib] += temp * B[i + ib2]; //  Loop End 
							}
						}
					}
				}
			} else {
				// FORM B := ALPHA*B*A'.
				if (upper) {
					// Each column k first adds its contribution into earlier columns and is then
					// scaled itself, so it is read before it changes. Skipping the scaling when
					// temp is 1 only saves work.
					for (k = 1; k <= n; k++) {
						for (j = 1; j <= k - 1; j++) {
							if (A[j + k * lda + imA] != 0) {
								temp = alpha * A[j + k * lda + imA];
								ib = j * ldb + imB;
								ib2 = k * ldb + imB;
								for (i = 1; i <= m; i++) B[i + ib] += temp * B[i + ib2]; //  Loop End 
							}
						}
						temp = alpha;
						if (nounit) temp *= A[k + k * lda + imA];
						if (temp != 1) {
							ib2 = k * ldb + imB;
							for (i = 1; i <= m; i++) B[i + ib2] *= temp; //  Loop End 
						}
					}
				} else {
					// The lower form sends column k into later columns, so k runs downward.
					for (k = n; k >= 1; k += -1) {
						for (j = k + 1; j <= n; j++) {
							if (A[j + k * lda + imA] != 0) {
								temp = alpha * A[j + k * lda + imA];
								ib = j * ldb + imB;
								ib2 = k * ldb + imB;
								for (i = 1; i <= m; i++) B[i + ib] += temp * B[i + ib2]; //  Loop End 
							}
						}
						temp = alpha;
						if (nounit) temp *= A[k + k * lda + imA];
						if (temp != 1) {
							ib2 = k * ldb + imB;
							for (i = 1; i <= m; i++) B[i + ib2] *= temp; //  Loop End 
						}
					}
				}
			}
		}
	}

	#endregion
}
