/// <summary>
/// Holds three integers given at construction and returns them by position through ComputeOffset,
/// while Count and Tolerance read and write a stored order and tolerance; Index ignores its
/// argument and reads as 0, and the other accessors return fixed values.
/// </summary>
internal sealed class IndexedTriangle : IIndexedValues
{
    /// <summary>
    /// Always three entries, in constructor argument order, so ComputeOffset accepts only 0 to 2
    /// and throws IndexOutOfRangeException otherwise.
    /// </summary>
    internal int[] Dimensions;
    internal int OrderValue;
    internal double ToleranceValue;

    public IndexedTriangle(int first, int second, int third)
    {
        Dimensions = new int[] { first, second, third };
    }

    public int Index() { return 0; }

    public void Index(int value) { }

    public int Count() { return OrderValue; }

    public void Count(int value) { OrderValue = value; }

    public double Tolerance() { return ToleranceValue; }

    public void Tolerance(double value) { ToleranceValue = value; }

    public TaggedPlanePoint GetPoint(int i)
    {
        return null;
    }

    public int ComputeOffset(int i)
    {
        return Dimensions[i];
    }

    public IIndexedValues SliceAt(int i)
    {
        return null;
    }

    public int ComputeStride(int i)
    {
        return -1;
    }

    public IElementSource GetView(int i)
    {
        return null;
    }
}


/// <summary>
/// Inverts a triangular matrix in place, column block by column block, using the collaborators to
/// update each off-diagonal panel before its diagonal block is inverted; errors go to the shared
/// error log and to the info result.
/// </summary>
internal sealed class BandSweeper
{
    private StringMatcher matcher;
    private BufferPool2 bufferPool;
    private GradientCalc gradient;
    private SplitHelper splitter;
    private TriangularInverter inverter;
    private ErrorLog errorLog;

    public BandSweeper(StringMatcher matcher, BufferPool2 bufferPool, GradientCalc gradient, SplitHelper splitter, TriangularInverter inverter, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.gradient = gradient;
        this.splitter = splitter;
        this.inverter = inverter;
        this.errorLog = errorLog;
    }
    /// <summary>
    /// Builds its own collaborators, sharing one matcher and one error log among them, so reports
    /// from every helper reach the same log.
    /// </summary>
    public BandSweeper()
    {
        {
            StringMatcher newMatcher = new StringMatcher();
            ArrayPool arrayPool = new ArrayPool();
            TimerSource timer = new TimerSource();
            ErrorLog newErrorLog = new ErrorLog();
            MatrixColumnScaler scaler = new MatrixColumnScaler();
            BufferPool2 newBufferPool = new BufferPool2(arrayPool, timer);
            GradientCalc newGradient = new GradientCalc(newMatcher, newErrorLog);
            SplitHelper newSplitter = new SplitHelper(newMatcher, newErrorLog);
            TriangularSolver2 solver = new TriangularSolver2(newMatcher, newErrorLog);
            TriangularInverter newInverter = new TriangularInverter(newMatcher, scaler, solver, newErrorLog);
            matcher = newMatcher;
            bufferPool = newBufferPool;
            gradient = newGradient;
            splitter = newSplitter;
            inverter = newInverter;
            errorLog = newErrorLog;
        }
    }
    public void ApplyPairSweep(string uplo, string diag, int order, ref double[] matrix, int matrixOffset, int leadingDim, ref int info)
    {
        int column, width, blockSize, matrixShift;
        bool nonUnit = false;
        bool upper = false;
        column = 0;
        width = 0;
        blockSize = 0;
        // Lets 1-based (row, col) be addressed as row + col * leadingDim + matrixShift; for (1,1)
        // this gives matrixOffset.
        matrixShift = -1 - leadingDim + matrixOffset;
        uplo = uplo.Substring(0, 1);
        diag = diag.Substring(0, 1);
        info = 0;
        upper = matcher.IsSameInitial(uplo, StringResources.GetString(923160912));
        nonUnit = matcher.IsSameInitial(diag, StringResources.GetString(923160896));
        // Checks stop at the first failure, so info holds one negative code naming the bad
        // argument; the fourth argument is not checked.
        if (!upper && !matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
        {
            info = -1;
        }
        else if (!nonUnit && !matcher.IsSameInitial(diag, StringResources.GetString(923160912)))
        {
            info = -2;
        }
        else if (order < 0)
        {
            info = -3;
        }
        else if (leadingDim < System.Math.Max(1, order))
        {
            info = -5;
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923158681), -info);
            return;
        }
        // An empty matrix needs no work and leaves info at 0.
        if (order == 0)
        {
            return;
        }
        // Scans the diagonal; on a zero entry it returns with info left at that 1-based index,
        // e.g. a zero at (3,3) returns info = 3 with the matrix untouched.
        if (nonUnit)
        {
            info = 1;
            while (info <= order)
            {
                if (matrix[info + info * leadingDim + matrixShift] == 0.0)
                    return;
                info = info + 1;
            }
            info = 0;
        }
        blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923158681), uplo + diag, order, -1, -1, -1);
        // A block size of 1 or less, or one covering the whole order, means no blocking pays off,
        // so the whole matrix goes to the unblocked inverter.
        if (blockSize <= 1 || blockSize >= order)
        {
            inverter.InvertTriangular(uplo, diag, order, ref matrix, matrixOffset, leadingDim, ref info);
            return;
        }
        if (upper)
        {
            column = 1;
            // blockSize is above 1 here, so only the column <= order test applies; with order 10
            // and blockSize 4 the blocks start at columns 1, 5 and 9 with widths 4, 4 and 2.
            while (blockSize >= 0 ? column <= order : column >= order)
            {
                width = System.Math.Min(blockSize, order - column + 1);
                gradient.mvq(StringResources.GetString(923160654), StringResources.GetString(923160591), StringResources.GetString(923160699), diag, column - 1, width, 1.0, matrix, matrixOffset, leadingDim, ref matrix, 1 + column * leadingDim + matrixShift, leadingDim);
                // Must run before the next line, because it reads the diagonal block at (column,
                // column) that InvertTriangular then overwrites in place.
                splitter.SolveTriangular(StringResources.GetString(923160509), StringResources.GetString(923160591), StringResources.GetString(923160699), diag, column - 1, width, -1.0, matrix, column + column * leadingDim + matrixShift, leadingDim, ref matrix, 1 + column * leadingDim + matrixShift, leadingDim);
                inverter.InvertTriangular(StringResources.GetString(923160591), diag, width, ref matrix, column + column * leadingDim + matrixShift, leadingDim, ref info);
                column += blockSize;
            }
        }
        else
        {
            // Starts at the last block so lower blocks are done bottom-up; with order 10 and
            // blockSize 4 this gives 9, then 5 and 1.
            column = (order - 1) / blockSize * blockSize + 1;
            while (-blockSize >= 0 ? column <= 1 : column >= 1)
            {
                width = System.Math.Min(blockSize, order - column + 1);
                // The last block has no rows below it: column 9 with width 2 gives 11 > 10, so
                // only its diagonal block is inverted.
                if (column + width <= order)
                {
                    gradient.mvq(StringResources.GetString(923160654), StringResources.GetString(923160643), StringResources.GetString(923160699), diag, order - column - width + 1, width, 1.0, matrix, column + width + (column + width) * leadingDim + matrixShift, leadingDim, ref matrix, column + width + column * leadingDim + matrixShift, leadingDim);
                    splitter.SolveTriangular(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160699), diag, order - column - width + 1, width, -1.0, matrix, column + column * leadingDim + matrixShift, leadingDim, ref matrix, column + width + column * leadingDim + matrixShift, leadingDim);
                }
                inverter.InvertTriangular(StringResources.GetString(923160643), diag, width, ref matrix, column + column * leadingDim + matrixShift, leadingDim, ref info);
                column += -blockSize;
            }
        }
    }
}
/// <summary>
/// Plain holder for the parts of a number; the empty constructor leaves every field at zero and
/// Digits null until a caller assigns them.
/// </summary>
internal sealed class NumberParts
{
    public ulong FirstBits;
    public ulong SecondBits;
    public int Exponent;
    public int Precision;
    public ulong Hash;
    public char[] Digits;

    public NumberParts()
    {
    }
}
