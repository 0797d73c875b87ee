/*
 * Solves the small matrix equation op(left)*X + sign*X*op(right) = scale*rhs, where left is
 * rows-by-rows and right is columns-by-columns, and reports a scale factor, the row-sum norm of X
 * and a flag for replaced pivots. SolveInterpolation picks one of three paths from the shape. A
 * 1x1 system is a scalar division. The 1x2 and 2x1 shapes become a 2x2 system eliminated with the
 * help of lookup tables. A 2x2 X becomes a 4x4 system eliminated with complete pivoting. The
 * constructors only wire collaborators and fill the lookup tables; the other arrays are scratch
 * reused on every call, and results leave through the ref parameters.
 */
using System;

internal sealed class InterpolationSolver
{
	private PivotFinder pivotFinder;

	private AdapterFactory factory;

	private WorkspaceBuffer workspace;

	private VectorSwapper swapper;

	/// <summary>
	/// Indexed by the 1-based pivot position in the column-major 2x2 system; true for positions 2
	/// and 4, where the pivot is in the second row and the two right-hand sides must trade places.
	/// </summary>
	private bool[] rhsSwap = new bool[4];

	/// <summary>
	/// Each base of -1 lets a table be read with 1-based positions as table[p + base], so position
	/// 1 is array element 0.
	/// </summary>
	private int rhsSwapBase = -1;

	/// <summary>
	/// True for pivot positions 3 and 4, where the pivot is in the second column and the two
	/// computed unknowns are swapped back after back substitution.
	/// </summary>
	private bool[] solutionSwap = new bool[4];

	private int solutionSwapBase = -1;

	/// <summary>
	/// Column chosen at each of the three elimination steps of the 4x4 path; it is replayed in
	/// reverse to restore the order of the unknowns.
	/// </summary>
	private int[] columnPivots = new int[4];

	/// <summary>
	/// For pivot position p, the entry in the same column but the other row, which is the one
	/// eliminated; 1 and 2 map to each other, as do 3 and 4.
	/// </summary>
	private int[] lowerTable = new int[4];

	private int lowerBase = -1;

	/// <summary>
	/// For pivot position p, the entry in the pivot's row but the other column (1 with 3, 2 with
	/// 4), which becomes the off-diagonal of the triangular factor.
	/// </summary>
	private int[] upperTable = new int[4];

	private int upperBase = -1;

	/// <summary>
	/// For pivot position p, the opposite corner (1 with 4, 2 with 3), from which the second pivot
	/// is formed.
	/// </summary>
	private int[] diagonalTable = new int[4];

	private int diagonalBase = -1;

	private double[] rhsBuffer = new double[4];

	/// <summary>
	/// 4x4 coefficients stored column-major; with matrixBase -5, the 1-based entry (i, j) is at i +
	/// 4j + matrixBase, so (1,1) is index 0 and (4,4) is index 15.
	/// </summary>
	private double[] matrix = new double[16];

	/// <summary>
	/// Holds the 2x2 coefficients in column-major order on the 1x2 and 2x1 paths, and the four
	/// unknowns on the 4x4 path.
	/// </summary>
	private double[] values = new double[4];

	private double[] pair = new double[2];

	public InterpolationSolver(PivotFinder pivotFinder, AdapterFactory factory, WorkspaceBuffer workspace, VectorSwapper swapper)
	{
		this.pivotFinder = pivotFinder;
		this.factory = factory;
		this.workspace = workspace;
		this.swapper = swapper;
		this.upperTable[1 + this.upperBase] = 3;
		this.upperTable[2 + this.upperBase] = 4;
		this.upperTable[3 + this.upperBase] = 1;
		this.upperTable[4 + this.upperBase] = 2;
		this.lowerTable[1 + this.lowerBase] = 2;
		this.lowerTable[2 + this.lowerBase] = 1;
		this.lowerTable[3 + this.lowerBase] = 4;
		this.lowerTable[4 + this.lowerBase] = 3;
		this.diagonalTable[1 + this.diagonalBase] = 4;
		this.diagonalTable[2 + this.diagonalBase] = 3;
		this.diagonalTable[3 + this.diagonalBase] = 2;
		this.diagonalTable[4 + this.diagonalBase] = 1;
		this.solutionSwap[1 + this.solutionSwapBase] = false;
		this.solutionSwap[2 + this.solutionSwapBase] = false;
		this.solutionSwap[3 + this.solutionSwapBase] = true;
		this.solutionSwap[4 + this.solutionSwapBase] = true;
		this.rhsSwap[1 + this.rhsSwapBase] = false;
		this.rhsSwap[2 + this.rhsSwapBase] = true;
		this.rhsSwap[3 + this.rhsSwapBase] = false;
		this.rhsSwap[4 + this.rhsSwapBase] = true;
	}

	/// <summary>
	/// Builds its own collaborators, sharing one Context among the parameter, reader, estimator and
	/// pipeline objects, then fills the same tables as the other constructor.
	/// </summary>
	public InterpolationSolver()
	{
		PivotFinder finder = new PivotFinder();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		WorkspaceBuffer buffer = new WorkspaceBuffer();
		VectorSwapper vectorSwapper = new VectorSwapper();
		MachineParameters parameters = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator estimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, parameters, reader, estimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		this.pivotFinder = finder;
		this.factory = adapterFactory;
		this.workspace = buffer;
		this.swapper = vectorSwapper;
		this.upperTable[1 + this.upperBase] = 3;
		this.upperTable[2 + this.upperBase] = 4;
		this.upperTable[3 + this.upperBase] = 1;
		this.upperTable[4 + this.upperBase] = 2;
		this.lowerTable[1 + this.lowerBase] = 2;
		this.lowerTable[2 + this.lowerBase] = 1;
		this.lowerTable[3 + this.lowerBase] = 4;
		this.lowerTable[4 + this.lowerBase] = 3;
		this.diagonalTable[1 + this.diagonalBase] = 4;
		this.diagonalTable[2 + this.diagonalBase] = 3;
		this.diagonalTable[3 + this.diagonalBase] = 2;
		this.diagonalTable[4 + this.diagonalBase] = 1;
		this.solutionSwap[1 + this.solutionSwapBase] = false;
		this.solutionSwap[2 + this.solutionSwapBase] = false;
		this.solutionSwap[3 + this.solutionSwapBase] = true;
		this.solutionSwap[4 + this.solutionSwapBase] = true;
		this.rhsSwap[1 + this.rhsSwapBase] = false;
		this.rhsSwap[2 + this.rhsSwapBase] = true;
		this.rhsSwap[3 + this.rhsSwapBase] = false;
		this.rhsSwap[4 + this.rhsSwapBase] = true;
	}

	/// <summary>
	/// Every matrix argument is column-major, with its offset as the start and its stride as the
	/// leading dimension. info becomes 1 whenever a pivot fell below the threshold and was
	/// replaced, so the result then solves a slightly perturbed system.
	/// </summary>
	public void SolveInterpolation(bool transposeLeft, bool transposeRight, int sign, int rows, int columns, double[] left, int leftOffset, int leftStride, double[] right, int rightOffset, int rightStride, double[] rhs, int rhsOffset, int rhsStride, ref double scale, ref double[] solution, int solutionOffset, int solutionStride, ref double norm, ref int info)
	{
		int rhsBase = -1;
		int matrixBase = -5;
		int valueBase = -1;
		int pairBase = -1;
		int pivotBase = -1;
		// These shifted bases make x[i + j*stride + base] address the 1-based element (i, j) at
		// offset + (i-1) + (j-1)*stride; for example, offset 0, stride 3 and element (2,2) give
		// index 4.
		int leftBase = -1 - leftStride + leftOffset;
		int rightBase = -1 - rightStride + rightOffset;
		int rhsInBase = -1 - rhsStride + rhsOffset;
		int solutionBase = -1 - solutionStride + solutionOffset;
		info = 0;
		// An empty system returns at once with info 0 and leaves scale, norm and solution
		// untouched.
		if (rows == 0 || columns == 0)
		{
			return;
		}
		double eps = this.factory.GetParameter(StringResources.GetString(923160888));
		double smallNum = this.factory.GetParameter(StringResources.GetString(923160720)) / eps;
		double signValue = sign;
		// Encodes the shape as 2*rows + columns - 2, so 1x1 gives 1, 1x2 gives 2, 2x1 gives 3 and
		// 2x2 gives 4; any value other than 2, 3 or 4 takes the scalar path at the end.
		int caseIndex = rows + rows + columns - 2;
		double threshold;
		double temp;
		if (caseIndex == 4)
		{
			// The pivot threshold is eps times the largest entry of either matrix, but never less
			// than smallNum.
			threshold = Math.Max(Math.Abs(right[1 + rightStride + rightBase]), Math.Max(Math.Abs(right[1 + 2 * rightStride + rightBase]), Math.Max(Math.Abs(right[2 + rightStride + rightBase]), Math.Abs(right[2 + 2 * rightStride + rightBase]))));
			threshold = Math.Max(threshold, Math.Max(Math.Abs(left[1 + leftStride + leftBase]), Math.Max(Math.Abs(left[1 + 2 * leftStride + leftBase]), Math.Max(Math.Abs(left[2 + leftStride + leftBase]), Math.Abs(left[2 + 2 * leftStride + leftBase])))));
			threshold = Math.Max(eps * threshold, smallNum);
			// Supplies the zero that the 16-element copy below spreads over the matrix; this is
			// needed because the positions coupling no unknowns are never assigned afterwards.
			this.rhsBuffer[1 + rhsBase] = 0d;
			this.workspace.CopyVector(16, this.rhsBuffer, 0, 0, ref this.matrix, 0, 1);
			// Unknowns are ordered x11, x21, x12, x22, and each diagonal entry is left(i,i) +
			// sign*right(j,j) for the unknown x(i,j); for example, row 2 (x21) gets left(2,2) +
			// sign*right(1,1).
			this.matrix[5 + matrixBase] = left[1 + leftStride + leftBase] + signValue * right[1 + rightStride + rightBase];
			this.matrix[10 + matrixBase] = left[2 + 2 * leftStride + leftBase] + signValue * right[1 + rightStride + rightBase];
			this.matrix[15 + matrixBase] = left[1 + leftStride + leftBase] + signValue * right[2 + 2 * rightStride + rightBase];
			this.matrix[20 + matrixBase] = left[2 + 2 * leftStride + leftBase] + signValue * right[2 + 2 * rightStride + rightBase];
			// Left's off-diagonals couple x11 with x21 and x12 with x22; transposing left
			// exchanges which of its two off-diagonal entries lands above the diagonal and which
			// lands below.
			if (transposeLeft)
			{
				this.matrix[9 + matrixBase] = left[2 + leftStride + leftBase];
				this.matrix[6 + matrixBase] = left[1 + 2 * leftStride + leftBase];
				this.matrix[19 + matrixBase] = left[2 + leftStride + leftBase];
				this.matrix[16 + matrixBase] = left[1 + 2 * leftStride + leftBase];
			}
			else
			{
				this.matrix[9 + matrixBase] = left[1 + 2 * leftStride + leftBase];
				this.matrix[6 + matrixBase] = left[2 + leftStride + leftBase];
				this.matrix[19 + matrixBase] = left[1 + 2 * leftStride + leftBase];
				this.matrix[16 + matrixBase] = left[2 + leftStride + leftBase];
			}
			// Right's off-diagonals, multiplied by sign, couple x11 with x12 and x21 with x22.
			if (transposeRight)
			{
				this.matrix[13 + matrixBase] = signValue * right[1 + 2 * rightStride + rightBase];
				this.matrix[18 + matrixBase] = signValue * right[1 + 2 * rightStride + rightBase];
				this.matrix[7 + matrixBase] = signValue * right[2 + rightStride + rightBase];
				this.matrix[12 + matrixBase] = signValue * right[2 + rightStride + rightBase];
			}
			else
			{
				this.matrix[13 + matrixBase] = signValue * right[2 + rightStride + rightBase];
				this.matrix[18 + matrixBase] = signValue * right[2 + rightStride + rightBase];
				this.matrix[7 + matrixBase] = signValue * right[1 + 2 * rightStride + rightBase];
				this.matrix[12 + matrixBase] = signValue * right[1 + 2 * rightStride + rightBase];
			}
			this.rhsBuffer[1 + rhsBase] = rhs[1 + rhsStride + rhsInBase];
			this.rhsBuffer[2 + rhsBase] = rhs[2 + rhsStride + rhsInBase];
			this.rhsBuffer[3 + rhsBase] = rhs[1 + 2 * rhsStride + rhsInBase];
			this.rhsBuffer[4 + rhsBase] = rhs[2 + 2 * rhsStride + rhsInBase];
			int rowPivot = 0;
			int columnPivot = 0;
			// Three elimination steps with a full search for the pivot; the fourth pivot is
			// whatever remains.
			for (int step = 1; step <= 3; step++)
			{
				double maxValue = 0d;
				for (int row = step; row <= 4; row++)
				{
					for (int column = step; column <= 4; column++)
					{
						// The >= comparison keeps the last maximal entry found, so ties go to the
						// later position, and an all-zero submatrix still yields a pivot at (4,4).
						if (Math.Abs(this.matrix[row + column * 4 + matrixBase]) >= maxValue)
						{
							maxValue = Math.Abs(this.matrix[row + column * 4 + matrixBase]);
							rowPivot = row;
							columnPivot = column;
						}
					}
				}
				if (rowPivot != step)
				{
					// Swaps whole rows and the matching right-hand side entries, so each equation
					// stays paired with its data.
					this.swapper.SwapVectors(4, ref this.matrix, rowPivot + 4 + matrixBase, 4, ref this.matrix, step + 4 + matrixBase, 4);
					temp = this.rhsBuffer[step + rhsBase];
					this.rhsBuffer[step + rhsBase] = this.rhsBuffer[rowPivot + rhsBase];
					this.rhsBuffer[rowPivot + rhsBase] = temp;
				}
				if (columnPivot != step)
				{
					// Column swaps permute the unknowns rather than the equations, so they are
					// only recorded here and undone on the solution later.
					this.swapper.SwapVectors(4, ref this.matrix, 1 + columnPivot * 4 + matrixBase, 1, ref this.matrix, 1 + step * 4 + matrixBase, 1);
				}
				this.columnPivots[step + pivotBase] = columnPivot;
				// A pivot below the threshold is replaced by the threshold and flagged, rather
				// than dividing by a near-zero value.
				if (Math.Abs(this.matrix[step + step * 4 + matrixBase]) < threshold)
				{
					info = 1;
					this.matrix[step + step * 4 + matrixBase] = threshold;
				}
				int columnStart = step * 4 + matrixBase;
				for (int row = step + 1; row <= 4; row++)
				{
					// Stores the multiplier in the eliminated position, applies it to the
					// right-hand side, then updates the trailing submatrix.
					this.matrix[row + columnStart] /= this.matrix[step + step * 4 + matrixBase];
					this.rhsBuffer[row + rhsBase] += -this.matrix[row + columnStart] * this.rhsBuffer[step + rhsBase];
					for (int column = step + 1; column <= 4; column++)
					{
						this.matrix[row + column * 4 + matrixBase] += -this.matrix[row + step * 4 + matrixBase] * this.matrix[step + column * 4 + matrixBase];
					}
				}
			}
			// The last pivot gets the same clamp, but info is not changed here.
			if (Math.Abs(this.matrix[20 + matrixBase]) < threshold)
			{
				this.matrix[20 + matrixBase] = threshold;
			}
			scale = 1d;
			// If any quotient b_i/u_ii could exceed 1/(8*smallNum), the right-hand side is scaled
			// so its largest entry becomes 0.125, and scale reports that factor; for example, a
			// largest |b| of 4 gives scale 0.03125.
			if (8d * smallNum * Math.Abs(this.rhsBuffer[1 + rhsBase]) > Math.Abs(this.matrix[5 + matrixBase]) || 8d * smallNum * Math.Abs(this.rhsBuffer[2 + rhsBase]) > Math.Abs(this.matrix[10 + matrixBase]) || 8d * smallNum * Math.Abs(this.rhsBuffer[3 + rhsBase]) > Math.Abs(this.matrix[15 + matrixBase]) || 8d * smallNum * Math.Abs(this.rhsBuffer[4 + rhsBase]) > Math.Abs(this.matrix[20 + matrixBase]))
			{
				scale = 0.125 / Math.Max(Math.Abs(this.rhsBuffer[1 + rhsBase]), Math.Max(Math.Abs(this.rhsBuffer[2 + rhsBase]), Math.Max(Math.Abs(this.rhsBuffer[3 + rhsBase]), Math.Abs(this.rhsBuffer[4 + rhsBase]))));
				this.rhsBuffer[1 + rhsBase] *= scale;
				this.rhsBuffer[2 + rhsBase] *= scale;
				this.rhsBuffer[3 + rhsBase] *= scale;
				this.rhsBuffer[4 + rhsBase] *= scale;
			}
			for (int step = 1; step <= 4; step++)
			{
				int row = 5 - step;
				double inverse = 1d / this.matrix[row + row * 4 + matrixBase];
				this.values[row + valueBase] = this.rhsBuffer[row + rhsBase] * inverse;
				for (int column = row + 1; column <= 4; column++)
				{
					this.values[row + valueBase] += -(inverse * this.matrix[row + column * 4 + matrixBase]) * this.values[column + valueBase];
				}
			}
			// Undoes the column swaps in reverse order (steps 3, 2, then 1), because each later
			// swap was applied on top of the earlier ones.
			for (int step = 1; step <= 3; step++)
			{
				if (this.columnPivots[4 - step + pivotBase] != 4 - step)
				{
					temp = this.values[4 - step + valueBase];
					this.values[4 - step + valueBase] = this.values[this.columnPivots[4 - step + pivotBase] + valueBase];
					this.values[this.columnPivots[4 - step + pivotBase] + valueBase] = temp;
				}
			}
			solution[1 + solutionStride + solutionBase] = this.values[1 + valueBase];
			solution[2 + solutionStride + solutionBase] = this.values[2 + valueBase];
			solution[1 + 2 * solutionStride + solutionBase] = this.values[3 + valueBase];
			solution[2 + 2 * solutionStride + solutionBase] = this.values[4 + valueBase];
			// This is the infinity norm of X: the larger of its two row sums.
			norm = Math.Max(Math.Abs(this.values[1 + valueBase]) + Math.Abs(this.values[3 + valueBase]), Math.Abs(this.values[2 + valueBase]) + Math.Abs(this.values[4 + valueBase]));
			return;
		}
		if (caseIndex == 2 || caseIndex == 3)
		{
			if (caseIndex == 2)
			{
				// For the 1x2 shape the unknowns are x11 and x12; the diagonal coefficients are
				// left(1,1) + sign*right(j,j), and the couplings come from right's off-diagonals.
				threshold = Math.Max(eps * Math.Max(Math.Abs(left[1 + leftStride + leftBase]), Math.Max(Math.Abs(right[1 + rightStride + rightBase]), Math.Max(Math.Abs(right[1 + 2 * rightStride + rightBase]), Math.Max(Math.Abs(right[2 + rightStride + rightBase]), Math.Abs(right[2 + 2 * rightStride + rightBase]))))), smallNum);
				this.values[1 + valueBase] = left[1 + leftStride + leftBase] + signValue * right[1 + rightStride + rightBase];
				this.values[4 + valueBase] = left[1 + leftStride + leftBase] + signValue * right[2 + 2 * rightStride + rightBase];
				if (transposeRight)
				{
					this.values[2 + valueBase] = signValue * right[2 + rightStride + rightBase];
					this.values[3 + valueBase] = signValue * right[1 + 2 * rightStride + rightBase];
				}
				else
				{
					this.values[2 + valueBase] = signValue * right[1 + 2 * rightStride + rightBase];
					this.values[3 + valueBase] = signValue * right[2 + rightStride + rightBase];
				}
				this.rhsBuffer[1 + rhsBase] = rhs[1 + rhsStride + rhsInBase];
				this.rhsBuffer[2 + rhsBase] = rhs[1 + 2 * rhsStride + rhsInBase];
			}
			else
			{
				// For the 2x1 shape the unknowns are x11 and x21; the diagonal coefficients are
				// left(i,i) + sign*right(1,1), and the couplings come from left's off-diagonals.
				threshold = Math.Max(eps * Math.Max(Math.Abs(right[1 + rightStride + rightBase]), Math.Max(Math.Abs(left[1 + leftStride + leftBase]), Math.Max(Math.Abs(left[1 + 2 * leftStride + leftBase]), Math.Max(Math.Abs(left[2 + leftStride + leftBase]), Math.Abs(left[2 + 2 * leftStride + leftBase]))))), smallNum);
				this.values[1 + valueBase] = left[1 + leftStride + leftBase] + signValue * right[1 + rightStride + rightBase];
				this.values[4 + valueBase] = left[2 + 2 * leftStride + leftBase] + signValue * right[1 + rightStride + rightBase];
				if (transposeLeft)
				{
					this.values[2 + valueBase] = left[1 + 2 * leftStride + leftBase];
					this.values[3 + valueBase] = left[2 + leftStride + leftBase];
				}
				else
				{
					this.values[2 + valueBase] = left[2 + leftStride + leftBase];
					this.values[3 + valueBase] = left[1 + 2 * leftStride + leftBase];
				}
				this.rhsBuffer[1 + rhsBase] = rhs[1 + rhsStride + rhsInBase];
				this.rhsBuffer[2 + rhsBase] = rhs[2 + rhsStride + rhsInBase];
			}
			// The returned position is treated as 1-based, matching valueBase -1, and becomes the
			// pivot; the tables then locate the other three entries relative to it.
			int pivot = this.pivotFinder.FindPivotIndex(4, this.values, 0, 1);
			double pivotValue = this.values[pivot + valueBase];
			if (Math.Abs(pivotValue) <= threshold)
			{
				info = 1;
				pivotValue = threshold;
			}
			// Example: values 1, 4, 2, 3 (rows [1 2] and [4 3]) with pivot position 2 give upper
			// 3, lower 1/4 and diagonal 2 - 0.75 = 1.25, with swapRhs true and swapSolution false.
			double upper = this.values[this.upperTable[pivot + this.upperBase] + valueBase];
			double lower = this.values[this.lowerTable[pivot + this.lowerBase] + valueBase] / pivotValue;
			double diagonal = this.values[this.diagonalTable[pivot + this.diagonalBase] + valueBase] - upper * lower;
			bool swapSolution = this.solutionSwap[pivot + this.solutionSwapBase];
			bool swapRhs = this.rhsSwap[pivot + this.rhsSwapBase];
			if (Math.Abs(diagonal) <= threshold)
			{
				info = 1;
				diagonal = threshold;
			}
			// When the pivot is in row 2 the equations trade places: the old second value becomes
			// the first, and the old first minus lower times it becomes the second.
			if (swapRhs)
			{
				temp = this.rhsBuffer[2 + rhsBase];
				this.rhsBuffer[2 + rhsBase] = this.rhsBuffer[1 + rhsBase] - lower * temp;
				this.rhsBuffer[1 + rhsBase] = temp;
			}
			else
			{
				this.rhsBuffer[2 + rhsBase] += -lower * this.rhsBuffer[1 + rhsBase];
			}
			scale = 1d;
			// The same overflow guard as the 4x4 path, here with factor 2, scaling the largest
			// right-hand side entry to 0.5.
			if (2d * smallNum * Math.Abs(this.rhsBuffer[2 + rhsBase]) > Math.Abs(diagonal) || 2d * smallNum * Math.Abs(this.rhsBuffer[1 + rhsBase]) > Math.Abs(pivotValue))
			{
				scale = 0.5 / Math.Max(Math.Abs(this.rhsBuffer[1 + rhsBase]), Math.Abs(this.rhsBuffer[2 + rhsBase]));
				this.rhsBuffer[1 + rhsBase] *= scale;
				this.rhsBuffer[2 + rhsBase] *= scale;
			}
			// Back substitution on the triangular system: the second unknown first, then the first
			// using the pivot row's off-diagonal.
			this.pair[2 + pairBase] = this.rhsBuffer[2 + rhsBase] / diagonal;
			this.pair[1 + pairBase] = this.rhsBuffer[1 + rhsBase] / pivotValue - upper / pivotValue * this.pair[2 + pairBase];
			if (swapSolution)
			{
				temp = this.pair[2 + pairBase];
				this.pair[2 + pairBase] = this.pair[1 + pairBase];
				this.pair[1 + pairBase] = temp;
			}
			solution[1 + solutionStride + solutionBase] = this.pair[1 + pairBase];
			// With one row the second unknown is x12 and the norm is the sum of the magnitudes;
			// with two rows it is x21 and the norm is the larger magnitude.
			if (rows == 1)
			{
				solution[1 + 2 * solutionStride + solutionBase] = this.pair[2 + pairBase];
				norm = Math.Abs(solution[1 + solutionStride + solutionBase]) + Math.Abs(solution[1 + 2 * solutionStride + solutionBase]);
				return;
			}
			solution[2 + solutionStride + solutionBase] = this.pair[2 + pairBase];
			norm = Math.Max(Math.Abs(solution[1 + solutionStride + solutionBase]), Math.Abs(solution[2 + solutionStride + solutionBase]));
			return;
		}
		double tau = left[1 + leftStride + leftBase] + signValue * right[1 + rightStride + rightBase];
		double absTau = Math.Abs(tau);
		// A denominator at or below smallNum is replaced by smallNum and flagged.
		if (absTau <= smallNum)
		{
			tau = smallNum;
			absTau = smallNum;
			info = 1;
		}
		scale = 1d;
		double absRhs = Math.Abs(rhs[1 + rhsStride + rhsInBase]);
		// If the quotient could overflow, scale becomes 1/|rhs|, so the scaled numerator has
		// magnitude 1; for example, rhs 1e300 gives scale 1e-300.
		if (smallNum * absRhs > absTau)
		{
			scale = 1d / absRhs;
		}
		solution[1 + solutionStride + solutionBase] = rhs[1 + rhsStride + rhsInBase] * scale / tau;
		norm = Math.Abs(solution[1 + solutionStride + solutionBase]);
	}
}
