/*
 * Reduces a symmetric matrix, stored in its upper or lower triangle, to tridiagonal form with one
 * reflector per column. Diagonal entries go to `diagonal`, off-diagonal entries to `offDiagonal`,
 * and reflector scale factors to `tau`. The vectors stay in the matrix. Each step generates a
 * reflector, forms y = factor·A·v in `tau` as scratch, adjusts y by alpha·v, and applies the
 * symmetric rank-2 update A −= v·yᵀ + y·vᵀ. The helpers are supplied through the constructor or
 * created by the default one.
 */
using System;

internal sealed class BandReducer
{
	public BandReducer(StridedAxpy axpy, ReflectorGenerator generator, BandedMatrixUpdater bandUpdater, SymmetricRank2Updater rank2Updater, ErrorSink errorSink, FirstLetterComparer comparer, WorkspaceAllocator allocator)
	{
		this.axpy = axpy;
		this.generator = generator;
		this.bandUpdater = bandUpdater;
		this.rank2Updater = rank2Updater;
		this.errorSink = errorSink;
		this.comparer = comparer;
		this.allocator = allocator;
	}

	/// <summary>
	/// Builds its own private set of helper objects, so instances made this way share no helpers
	/// with each other.
	/// </summary>
	public BandReducer()
	{
		SettingsStore settings = new SettingsStore();
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink errorSink = new ErrorSink();
		NumericHelper numeric = new NumericHelper();
		PrecisionHelper precision = new PrecisionHelper();
		ArrayScaler scaler = new ArrayScaler();
		StridedAxpy axpy = new StridedAxpy();
		WorkspaceAllocator allocator = new WorkspaceAllocator();
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		ReflectorGenerator generator = new ReflectorGenerator(evaluator, numeric, precision, scaler);
		BandedMatrixUpdater bandUpdater = new BandedMatrixUpdater(comparer, errorSink);
		SymmetricRank2Updater rank2Updater = new SymmetricRank2Updater(comparer, errorSink);
		this.axpy = axpy;
		this.generator = generator;
		this.bandUpdater = bandUpdater;
		this.rank2Updater = rank2Updater;
		this.errorSink = errorSink;
		this.comparer = comparer;
		this.allocator = allocator;
	}

	/// <summary>
	/// All index arithmetic is 1-based and column-major. Element (r, c) sits at r + c·lda + shift,
	/// which equals matrixOffset + (r−1) + (c−1)·lda. For example, (1,1) maps to matrixOffset.
	/// </summary>
	public void ApplyBandReflectors(string uplo, int order, ref double[] matrix, int matrixOffset, int lda, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] tau, int tauOffset, ref int info)
	{
		string text = uplo;
		int shift = -1 - lda + matrixOffset;
		int diagonalShift = -1 + diagonalOffset;
		int offDiagonalShift = -1 + offDiagonalOffset;
		int tauShift = -1 + tauOffset;
		double factor = 0.0;
		double alpha = 0.0;
		// Only the first character of `uplo` decides the triangle, and it must match one of two
		// accepted letters.
		text = text.Substring(0, 1);
		info = 0;
		bool upper = this.comparer.CompareFirstLetter(text, StringLookup.GetString(1159766492));
		if (!upper && !this.comparer.CompareFirstLetter(text, StringLookup.GetString(1159766484)))
		{
			info = -1;
		}
		else if (order < 0)
		{
			info = -2;
		}
		else if (lda < Math.Max(1, order))
		{
			info = -4;
		}
		// The error codes are negated argument positions: -1 for the triangle letter, -2 for the
		// order, -4 for lda. The sink receives the positive position.
		if (info != 0)
		{
			this.errorSink.Report(StringLookup.GetString(1159772660), -info);
			return;
		}
		// An order of zero is valid and leaves every output untouched.
		if (order <= 0)
		{
			return;
		}
		// In the upper case, columns are processed from order−1 down to 1. Each reflector acts on
		// the column entries above the superdiagonal of column i+1.
		if (upper)
		{
			int i = order - 1;
			while (i >= 1)
			{
				this.generator.GenerateReflector(i, ref matrix[i + (i + 1) * lda + shift], ref matrix, 1 + (i + 1) * lda + shift, 1, ref factor);
				offDiagonal[i + offDiagonalShift] = matrix[i + (i + 1) * lda + shift];
				// A zero factor means the reflector is the identity, so the update is skipped. The
				// diagonal and tau entries are still recorded.
				if (factor != 0.0)
				{
					// The reflector vector has an implicit leading 1. That matrix entry holds 1
					// only during the update and is restored from offDiagonal afterwards.
					matrix[i + (i + 1) * lda + shift] = 1.0;
					this.bandUpdater.UpdateBandedSymmetric(text, i, factor, matrix, matrixOffset, lda, matrix, 1 + (i + 1) * lda + shift, 1, 0.0, ref tau, tauOffset, 1);
					alpha = -0.5 * factor * this.allocator.Dot(i, tau, tauOffset, 1, matrix, 1 + (i + 1) * lda + shift, 1);
					this.axpy.AddScaled(i, alpha, matrix, 1 + (i + 1) * lda + shift, 1, ref tau, tauOffset, 1);
					this.rank2Updater.SymmetricRank2Update(text, i, -1.0, matrix, 1 + (i + 1) * lda + shift, 1, tau, tauOffset, 1, ref matrix, matrixOffset, lda);
					matrix[i + (i + 1) * lda + shift] = offDiagonal[i + offDiagonalShift];
				}
				diagonal[i + 1 + diagonalShift] = matrix[i + 1 + (i + 1) * lda + shift];
				// Entries 1..i of tau serve as scratch for y during this step. Only after that is
				// tau(i) overwritten with the factor.
				tau[i + tauShift] = factor;
				i--;
			}
			// The loop never reaches the first diagonal entry, so it is read here.
			diagonal[1 + diagonalShift] = matrix[1 + lda + shift];
			return;
		}
		// In the lower case, columns run from 1 to order−1, and the reflector of length order−j
		// acts below the subdiagonal.
		int j = 1;
		while (j <= order - 1)
		{
			// Math.Min keeps the vector's start index in range on the last column. There the
			// reflector has length 1 and its tail is empty.
			this.generator.GenerateReflector(order - j, ref matrix[j + 1 + j * lda + shift], ref matrix, Math.Min(j + 2, order) + j * lda + shift, 1, ref factor);
			offDiagonal[j + offDiagonalShift] = matrix[j + 1 + j * lda + shift];
			if (factor != 0.0)
			{
				matrix[j + 1 + j * lda + shift] = 1.0;
				// The update touches only the trailing (order−j)×(order−j) block starting at (j+1,
				// j+1). y is placed in tau from index j onward.
				this.bandUpdater.UpdateBandedSymmetric(text, order - j, factor, matrix, j + 1 + (j + 1) * lda + shift, lda, matrix, j + 1 + j * lda + shift, 1, 0.0, ref tau, j + tauShift, 1);
				alpha = -0.5 * factor * this.allocator.Dot(order - j, tau, j + tauShift, 1, matrix, j + 1 + j * lda + shift, 1);
				this.axpy.AddScaled(order - j, alpha, matrix, j + 1 + j * lda + shift, 1, ref tau, j + tauShift, 1);
				this.rank2Updater.SymmetricRank2Update(text, order - j, -1.0, matrix, j + 1 + j * lda + shift, 1, tau, j + tauShift, 1, ref matrix, j + 1 + (j + 1) * lda + shift, lda);
				matrix[j + 1 + j * lda + shift] = offDiagonal[j + offDiagonalShift];
			}
			diagonal[j + diagonalShift] = matrix[j + j * lda + shift];
			tau[j + tauShift] = factor;
			j++;
		}
		// The last diagonal entry is never visited by the loop, so it is copied here.
		diagonal[order + diagonalShift] = matrix[order + order * lda + shift];
	}

	private StridedAxpy axpy;

	private ReflectorGenerator generator;

	private BandedMatrixUpdater bandUpdater;

	private SymmetricRank2Updater rank2Updater;

	private ErrorSink errorSink;

	private FirstLetterComparer comparer;

	private WorkspaceAllocator allocator;
}
