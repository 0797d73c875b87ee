/*
 * Reduces a general rows-by-cols matrix, held column-major in a flat array, to bidiagonal form in
 * place, in the manner of a Householder bidiagonal reduction. The constructors wire the
 * collaborators. Reduce alternates between two calls: dispatcher.GenerateReflector writes a scalar
 * into tauQ or tauP, and updater.ApplyUpdate applies that reflector to the trailing submatrix,
 * using work as scratch. The bidiagonal values go to diag and offDiag, while the reflector vectors
 * stay in the matrix below and beside them.
 */
using devDept.Geometry;

internal sealed class BidiagonalReduction {

	#region Fields

	private MatrixUpdater updater;

	private Dispatcher2 dispatcher;

	private ErrorLog errorLog;

	#endregion

	#region Constructors

	public BidiagonalReduction(MatrixUpdater updater, Dispatcher2 dispatcher, ErrorLog errorLog) {
		this.updater = updater;
		this.dispatcher = dispatcher;
		this.errorLog = errorLog;
	}

	/// <summary>
	/// Builds the whole dependency graph itself. One StringMatcher, one ErrorLog and one Context
	/// are shared by every collaborator that receives them, and that same ErrorLog becomes this
	/// instance's error sink.
	/// </summary>
	public BidiagonalReduction() {
		StringMatcher stringMatcher = new StringMatcher();
		ErrorLog errorLog = new ErrorLog();
		Context context = new Context();
		MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
		VectorMath4 vectorMath = new VectorMath4();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();

		MatrixMultiplier multiplier = new MatrixMultiplier(stringMatcher, errorLog);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
		MatrixUpdater updater1 = new MatrixUpdater(multiplier, bandMultiplier, stringMatcher);

		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);

		Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(stringMatcher, pipeline), magnitudeCalculator, vectorMath, columnScaler);

		this.updater = updater1;
		this.dispatcher = dispatcher;
		this.errorLog = errorLog;
	}

	#endregion

	#region Methods

	public void Reduce(int rows, int cols, ref double[] matrix, int matrixOffset, int lda, ref double[] diag, int diagOffset, ref double[] offDiag, int offDiagOffset, ref double[] tauQ, int tauQOffset, ref double[] tauP, int tauPOffset, ref double[] work, int workOffset, ref int info) {
		int i = 0;
		int ia;
		int iq, ip;
		int id, ie;
		// These bases let the loops use 1-based (row, column) indices. Element (i, j) is matrix[i
		// + j*lda + ia], which equals matrixOffset + (i-1) + (j-1)*lda; with lda 5, element (2, 3)
		// lands at matrixOffset + 11.
		ia = -1 - lda + matrixOffset;
		id = -1 + diagOffset;
		ie = -1 + offDiagOffset;
		iq = -1 + tauQOffset;
		ip = -1 + tauPOffset;
		info = 0;
		// Info becomes the negated position of the first bad argument (rows 1, cols 2, lda 4). It
		// is then reported through errorLog and Reduce returns before any element is touched.
		if (rows < 0) {
			info = -1;
		} else if (cols < 0) {
			info = -2;
		} else if (lda < System.Math.Max(1, rows)) {
			info = -4;
		}
		if (info < 0) {
			errorLog.ReportIllegalValue(StringResources.GetString(923160522), -info);
			return;
		}
		// A tall or square matrix yields an upper bidiagonal, with the column reflector applied
		// before the row reflector at each step. A wide matrix yields a lower bidiagonal, with
		// that order swapped.
		if (rows >= cols) {
			i = 1;
			for (; i <= cols; i++) {
				dispatcher.GenerateReflector(rows - i + 1, ref matrix[i + i * lda + ia], ref matrix, System.Math.Min(i + 1, rows) + i * lda + ia, 1, ref tauQ[i + iq]);
				diag[i + id] = matrix[i + i * lda + ia];
				// The pivot is set to 1 for the duration of the update, so the stored vector with
				// its unit leading entry can be passed to ApplyUpdate as it is. The diagonal value
				// is put back right after.
				matrix[i + i * lda + ia] = 1d;
				if (i < cols) {
					updater.ApplyUpdate(StringResources.GetString(923160654), rows - i + 1, cols - i, matrix, i + i * lda + ia, 1, tauQ[i + iq], ref matrix, i + (i + 1) * lda + ia, lda, ref work, workOffset);
				}
				matrix[i + i * lda + ia] = diag[i + id];
				if (i < cols) {
					dispatcher.GenerateReflector(cols - i, ref matrix[i + (i + 1) * lda + ia], ref matrix, i + System.Math.Min(i + 2, cols) * lda + ia, lda, ref tauP[i + ip]);
					offDiag[i + ie] = matrix[i + (i + 1) * lda + ia];
					matrix[i + (i + 1) * lda + ia] = 1d;
					updater.ApplyUpdate(StringResources.GetString(923160509), rows - i, cols - i, matrix, i + (i + 1) * lda + ia, lda, tauP[i + ip], ref matrix, i + 1 + (i + 1) * lda + ia, lda, ref work, workOffset);
					matrix[i + (i + 1) * lda + ia] = offDiag[i + ie];
				} else {
					// The last column has no entry to its right, so its row reflector scalar is
					// zeroed.
					tauP[i + ip] = 0d;
				}
			}
		} else {
			i = 1;
			for (; i <= rows; i++) {
				dispatcher.GenerateReflector(cols - i + 1, ref matrix[i + i * lda + ia], ref matrix, i + System.Math.Min(i + 1, cols) * lda + ia, lda, ref tauP[i + ip]);
				diag[i + id] = matrix[i + i * lda + ia];
				matrix[i + i * lda + ia] = 1d;
				if (i < rows) {
					updater.ApplyUpdate(StringResources.GetString(923160509), rows - i, cols - i + 1, matrix, i + i * lda + ia, lda, tauP[i + ip], ref matrix, i + 1 + i * lda + ia, lda, ref work, workOffset);
				}
				matrix[i + i * lda + ia] = diag[i + id];
				if (i < rows) {
					dispatcher.GenerateReflector(rows - i, ref matrix[i + 1 + i * lda + ia], ref matrix, System.Math.Min(i + 2, rows) + i * lda + ia, 1, ref tauQ[i + iq]);
					offDiag[i + ie] = matrix[i + 1 + i * lda + ia];
					matrix[i + 1 + i * lda + ia] = 1d;
					updater.ApplyUpdate(StringResources.GetString(923160654), rows - i, cols - i, matrix, i + 1 + i * lda + ia, 1, tauQ[i + iq], ref matrix, i + 1 + (i + 1) * lda + ia, lda, ref work, workOffset);
					matrix[i + 1 + i * lda + ia] = offDiag[i + ie];
				} else {
					tauQ[i + iq] = 0d;
				}
			}
		}
	}

	#endregion
}
