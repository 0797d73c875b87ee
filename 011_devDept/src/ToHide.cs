/// <summary>
/// Factors a general band matrix into unit-triangular L and upper U with row interchanges, in
/// column-major band storage where each column keeps its diagonal at band row fillBands+1, with
/// extra rows above it for fill-in caused by swaps. FactorizeBlocked checks its arguments, then
/// either hands the whole job to bandedCholesky.FactorBanded or walks the diagonal in blocks.
/// Within a block it factors one column at a time, then updates the columns to the right with
/// triangular solves and matrix products from the injected helpers. The upperWork and lowerWork
/// scratch triangles are instance fields shared by every call on the same object. ResultWriter,
/// LineSegment2 and SearchNode are separate small types: a merge that outputs positions instead of
/// values, a pair of points, and a node record made only of fields.
/// </summary>
internal sealed class BandedFactorizer4
{
    /// <summary>
    /// Column stride of both work arrays, one more than MaxBlockSize; entry (i,j), counting from 1,
    /// sits at i + j*65 - 66, so (1,1) maps to 0.
    /// </summary>
    private const int WorkSize = 65;
    /// <summary>
    /// Upper limit on the block width, so that a block of up to 64 columns fits in the 65x64 work
    /// arrays.
    /// </summary>
    private const int MaxBlockSize = 64;

    private PivotFinder pivotFinder;
    private BufferPool2 bufferPool;
    private WorkspaceBuffer workspaceBuffer;
    private BandedCholesky bandedCholesky;
    private Builder builder;
    private BandMatrixMultiplier bandMultiplier;
    private DataCache dataCache;
    private MatrixColumnScaler columnScaler;
    private VectorSwapper vectorSwapper;
    private SplitHelper splitHelper;
    private ErrorLog errorLog;
    /// <summary>
    /// Holds a blockWidth x outerColumns block of U rows from the columns beyond the stored band;
    /// only entries with row &gt;= column come from the matrix, and the rest stay zero.
    /// </summary>
    private double[] upperWork = new double[WorkSize * MaxBlockSize];
    /// <summary>
    /// Holds the triangle of L rows at and below row blockStart+lowerBands for the current block;
    /// only entries with row &lt;= column are used.
    /// </summary>
    private double[] lowerWork = new double[WorkSize * MaxBlockSize];

    /// <summary>
    /// Takes every helper from the caller; nothing is created here.
    /// </summary>
    public BandedFactorizer4(PivotFinder pivotFinder, BufferPool2 bufferPool, WorkspaceBuffer workspaceBuffer, BandedCholesky bandedCholesky, Builder builder, BandMatrixMultiplier bandMultiplier, DataCache dataCache, MatrixColumnScaler columnScaler, VectorSwapper vectorSwapper, SplitHelper splitHelper, ErrorLog errorLog)
    {
        this.pivotFinder = pivotFinder;
        this.bufferPool = bufferPool;
        this.workspaceBuffer = workspaceBuffer;
        this.bandedCholesky = bandedCholesky;
        this.builder = builder;
        this.bandMultiplier = bandMultiplier;
        this.dataCache = dataCache;
        this.columnScaler = columnScaler;
        this.vectorSwapper = vectorSwapper;
        this.splitHelper = splitHelper;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds a default set of helpers; one ErrorLog is shared by the multiplier, the unblocked
    /// factorizer, the builder and the splitter, and one StringMatcher by the builder and the
    /// splitter.
    /// </summary>
    public BandedFactorizer4()
    {
        var finder = new PivotFinder();
        var arrayPool = new ArrayPool();
        var timerSource = new TimerSource();
        var buffer = new WorkspaceBuffer();
        var log = new ErrorLog();
        var scaler = new MatrixColumnScaler();
        var swapper = new VectorSwapper();
        var matcher = new StringMatcher();
        var cache = new DataCache();
        var pool = new BufferPool2(arrayPool, timerSource);
        var multiplier = new BandMatrixMultiplier(log);
        var cholesky = new BandedCholesky(finder, multiplier, scaler, swapper, log);
        var matrixBuilder = new Builder(matcher, log);
        var splitter = new SplitHelper(matcher, log);
        pivotFinder = finder;
        bufferPool = pool;
        workspaceBuffer = buffer;
        bandedCholesky = cholesky;
        builder = matrixBuilder;
        bandMultiplier = multiplier;
        dataCache = cache;
        columnScaler = scaler;
        vectorSwapper = swapper;
        splitHelper = splitter;
        errorLog = log;
    }

    /// <summary>
    /// Indices count from 1; matrixOffset and pivotOffset give where column 1 and pivot 1 begin in
    /// their arrays. On return info is negative for a bad argument (-1 rows, -2 columns, -3
    /// lowerBands, -4 upperBands, -6 leadingDim), positive k if column k hit the first exactly-zero
    /// pivot (the factorization still finishes), and 0 otherwise.
    /// </summary>
    public void FactorizeBlocked(int rows, int columns, int lowerBands, int upperBands, ref double[] bandMatrix, int matrixOffset, int leadingDim, ref int[] pivots, int pivotOffset, ref int info)
    {
        // Offset applied after i + j*WorkSize, so 1-based work indices land at 0-based array
        // slots.
        int workBase = -WorkSize - 1;
        int workStart = 0;
        // Maps band row i of column j to i + j*leadingDim + matrixBase; for (1,1) that is
        // matrixOffset.
        int matrixBase = -1 - leadingDim + matrixOffset;
        int pivotBase = -1 + pivotOffset;
        // Number of band rows above the diagonal: upperBands superdiagonals plus lowerBands rows
        // kept for fill-in from interchanges.
        int fillBands = upperBands + lowerBands;
        info = 0;
        if (rows < 0)
        {
            info = -1;
        }
        else if (columns < 0)
        {
            info = -2;
        }
        else if (lowerBands < 0)
        {
            info = -3;
        }
        else if (upperBands < 0)
        {
            info = -4;
        }
        else if (leadingDim < lowerBands + fillBands + 1)
        {
            info = -6;
        }

        if (info != 0)
        {
            // Reports the position of the bad argument as a positive number.
            errorLog.ReportIllegalValue(StringResources.GetString(923160667), -info);
            return;
        }

        if (rows == 0 || columns == 0)
        {
            return;
        }

        // The tuned block size is capped so that work arrays of MaxBlockSize columns stay large
        // enough.
        int blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160667), StringResources.GetString(923160859), rows, columns, lowerBands, upperBands);
        blockSize = System.Math.Min(blockSize, MaxBlockSize);
        // Blocking is used only when 1 < blockSize <= lowerBands; for example lowerBands=3 with
        // blockSize=32 takes the unblocked path.
        if (blockSize <= 1 || blockSize > lowerBands)
        {
            bandedCholesky.FactorBanded(rows, columns, lowerBands, upperBands, ref bandMatrix, matrixOffset, leadingDim, ref pivots, pivotOffset, ref info);
            return;
        }

        // Clears the strict upper part of upperWork; later copies write only row >= column, so
        // these zeros hold across blocks.
        for (int blockColumn = 1; blockColumn <= blockSize; blockColumn++)
        {
            int offset = blockColumn * WorkSize + workBase;
            for (int index = 1; index <= blockColumn - 1; index++)
            {
                upperWork[index + offset] = 0.0;
            }
        }

        // Clears the strict lower part of lowerWork; later copies write only rows up to the column
        // index.
        for (int blockColumn = 1; blockColumn <= blockSize; blockColumn++)
        {
            int offset = blockColumn * WorkSize + workBase;
            for (int index = blockColumn + 1; index <= blockSize; index++)
            {
                lowerWork[index + offset] = 0.0;
            }
        }

        // Clears the fill rows in the first fillBands columns that lie above the given
        // superdiagonals; for example upperBands=1, lowerBands=2 clears band row 2 of column 3.
        // Later columns are cleared as the block loop reaches them.
        for (int column = upperBands + 2; column <= System.Math.Min(fillBands, columns); column++)
        {
            int offset = column * leadingDim + matrixBase;
            for (int index = fillBands - column + 2; index <= lowerBands; index++)
            {
                bandMatrix[index + offset] = 0.0;
            }
        }

        // Rightmost column reached so far by U; it grows as pivots pull in rows with wider upper
        // reach.
        int lastColumn = 1;
        for (int blockStart = 1; blockStart <= System.Math.Min(rows, columns); blockStart += blockSize)
        {
            // The last block may be narrower; with min(rows,columns)=10, blockSize=4 and
            // blockStart=9 the width is 2.
            int blockWidth = System.Math.Min(blockSize, System.Math.Min(rows, columns) - blockStart + 1);
            // Rows of L under the block that stay in the band storage above the lowerWork
            // triangle.
            int rowsBelow = System.Math.Min(lowerBands - blockWidth, rows - blockStart - blockWidth + 1);
            // Rows of L under the block that are handled in lowerWork; for example rows=10,
            // blockStart=1, lowerBands=4 and width 2 gives min(2, 6) = 2.
            int extraRows = System.Math.Min(blockWidth, rows - blockStart - lowerBands + 1);
            int pivotRow;
            int copyCount;

            for (int column = blockStart; column <= blockStart + blockWidth - 1; column++)
            {
                // Clears the fill rows of the column that enters the band as column j moves on,
                // before any swap can write into it.
                if (column + fillBands <= columns)
                {
                    int offset = (column + fillBands) * leadingDim + matrixBase;
                    for (int index = 1; index <= lowerBands; index++)
                    {
                        bandMatrix[index + offset] = 0.0;
                    }
                }

                int subRows = System.Math.Min(lowerBands, rows - column);
                // Searches the diagonal and the subRows entries below it; the code treats a result
                // of 1 as the diagonal itself.
                pivotRow = pivotFinder.FindPivotIndex(subRows + 1, bandMatrix, fillBands + 1 + column * leadingDim + matrixBase, 1);
                // Pivots are stored relative to blockStart for now; for blockStart=5, column=6 and
                // pivotRow=2 this stores 3, and adding blockStart-1 later gives row 7.
                pivots[column + pivotBase] = pivotRow + column - blockStart;
                // A zero pivot skips scaling and updates for this column, and info keeps only the
                // first such column.
                if (bandMatrix[fillBands + pivotRow + column * leadingDim + matrixBase] != 0.0)
                {
                    lastColumn = System.Math.Max(lastColumn, System.Math.Min(column + upperBands + pivotRow - 1, columns));
                    if (pivotRow != 1)
                    {
                        // If the pivot row lies in band storage, the swap covers all block columns
                        // (stride leadingDim-1 walks along a matrix row). Otherwise the columns
                        // left of this one are swapped with the lowerWork row, and the rest within
                        // the band.
                        if (pivotRow + column - 1 < blockStart + lowerBands)
                        {
                            vectorSwapper.SwapVectors(blockWidth, ref bandMatrix, fillBands + 1 + column - blockStart + blockStart * leadingDim + matrixBase, leadingDim - 1, ref bandMatrix, fillBands + pivotRow + column - blockStart + blockStart * leadingDim + matrixBase, leadingDim - 1);
                        }
                        else
                        {
                            vectorSwapper.SwapVectors(column - blockStart, ref bandMatrix, fillBands + 1 + column - blockStart + blockStart * leadingDim + matrixBase, leadingDim - 1, ref lowerWork, pivotRow + column - blockStart - lowerBands + WorkSize + workBase, WorkSize);
                            vectorSwapper.SwapVectors(blockStart + blockWidth - column, ref bandMatrix, fillBands + 1 + column * leadingDim + matrixBase, leadingDim - 1, ref bandMatrix, fillBands + pivotRow + column * leadingDim + matrixBase, leadingDim - 1);
                        }
                    }

                    // Turns the entries below the pivot into multipliers by scaling them with the
                    // pivot's reciprocal.
                    columnScaler.ScaleColumns(subRows, 1.0 / bandMatrix[fillBands + 1 + column * leadingDim + matrixBase], ref bandMatrix, fillBands + 2 + column * leadingDim + matrixBase, 1);
                    int lastUpdate = System.Math.Min(lastColumn, blockStart + blockWidth - 1);
                    if (lastUpdate > column)
                    {
                        // Rank-one update limited to columns inside the current block; columns
                        // further right are updated in the blocked steps below.
                        bandMultiplier.AccumulateBandProduct(subRows, lastUpdate - column, -1.0, bandMatrix, fillBands + 2 + column * leadingDim + matrixBase, 1, bandMatrix, fillBands + (column + 1) * leadingDim + matrixBase, leadingDim - 1, ref bandMatrix, fillBands + 1 + (column + 1) * leadingDim + matrixBase, leadingDim - 1);
                    }
                }
                else if (info == 0)
                {
                    info = column;
                }

                // Saves the finished part of this column that belongs to the lowerWork triangle,
                // so later swaps and products can use it as a contiguous block.
                copyCount = System.Math.Min(column - blockStart + 1, extraRows);
                if (copyCount > 0)
                {
                    workspaceBuffer.CopyVector(copyCount, bandMatrix, fillBands + lowerBands + 1 - column + blockStart + column * leadingDim + matrixBase, 1, ref lowerWork, 1 + (column - blockStart + 1) * WorkSize + workBase, 1);
                }
            }

            if (blockStart + blockWidth <= columns)
            {
                // middleColumns lie within the first fillBands columns past blockStart, and
                // outerColumns lie beyond them, reaching up to lastColumn.
                int middleColumns = System.Math.Min(lastColumn - blockStart + 1, fillBands) - blockWidth;
                int outerColumns = System.Math.Max(0, lastColumn - blockStart - fillBands + 1);
                // Applies this block's interchanges to the middle columns; it needs the pivots
                // while they are still relative to blockStart, so it must run before they are
                // converted below.
                dataCache.SwapRows(middleColumns, ref bandMatrix, fillBands + 1 - blockWidth + (blockStart + blockWidth) * leadingDim + matrixBase, leadingDim - 1, 1, blockWidth, pivots, blockStart + pivotBase, 1);
                for (int index = blockStart; index <= blockStart + blockWidth - 1; index++)
                {
                    pivots[index + pivotBase] += blockStart - 1;
                }

                // In outer columns only rows from blockStart+index-1 onward are stored, so swaps
                // there are done one by one on that triangle.
                int shiftBase = blockStart - 1 + blockWidth + middleColumns;
                for (int index = 1; index <= outerColumns; index++)
                {
                    int column = shiftBase + index;
                    for (int row = blockStart + index - 1; row <= blockStart + blockWidth - 1; row++)
                    {
                        int pivot = pivots[row + pivotBase];
                        if (pivot != row)
                        {
                            double temp = bandMatrix[fillBands + 1 + row - column + column * leadingDim + matrixBase];
                            bandMatrix[fillBands + 1 + row - column + column * leadingDim + matrixBase] = bandMatrix[fillBands + 1 + pivot - column + column * leadingDim + matrixBase];
                            bandMatrix[fillBands + 1 + pivot - column + column * leadingDim + matrixBase] = temp;
                        }
                    }
                }

                if (middleColumns > 0)
                {
                    // Triangular solve with the block's own diagonal factor turns the middle
                    // columns into rows of U.
                    splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), blockWidth, middleColumns, 1.0, bandMatrix, fillBands + 1 + blockStart * leadingDim + matrixBase, leadingDim - 1, ref bandMatrix, fillBands + 1 - blockWidth + (blockStart + blockWidth) * leadingDim + matrixBase, leadingDim - 1);
                    if (rowsBelow > 0)
                    {
                        // Subtracts the product of L below the block and the new U rows from the
                        // band rows under the middle columns.
                        builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), rowsBelow, middleColumns, blockWidth, -1.0, bandMatrix, fillBands + 1 + blockWidth + blockStart * leadingDim + matrixBase, leadingDim - 1, bandMatrix, fillBands + 1 - blockWidth + (blockStart + blockWidth) * leadingDim + matrixBase, leadingDim - 1, 1.0, ref bandMatrix, fillBands + 1 + (blockStart + blockWidth) * leadingDim + matrixBase, leadingDim - 1);
                    }

                    if (extraRows > 0)
                    {
                        // Same update for the rows whose L part sits in lowerWork.
                        builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), extraRows, middleColumns, blockWidth, -1.0, lowerWork, workStart, WorkSize, bandMatrix, fillBands + 1 - blockWidth + (blockStart + blockWidth) * leadingDim + matrixBase, leadingDim - 1, 1.0, ref bandMatrix, fillBands + lowerBands + 1 - blockWidth + (blockStart + blockWidth) * leadingDim + matrixBase, leadingDim - 1);
                    }
                }

                if (outerColumns > 0)
                {
                    // Copies the stored triangle of the outer columns into upperWork, so the solve
                    // and products can use it as a dense block.
                    for (int column = 1; column <= outerColumns; column++)
                    {
                        int workOffset = column * WorkSize + workBase;
                        int offset = (column + blockStart + fillBands - 1) * leadingDim + matrixBase;
                        for (int row = column; row <= blockWidth; row++)
                        {
                            upperWork[row + workOffset] = bandMatrix[row - column + 1 + offset];
                        }
                    }

                    splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), blockWidth, outerColumns, 1.0, bandMatrix, fillBands + 1 + blockStart * leadingDim + matrixBase, leadingDim - 1, ref upperWork, workStart, WorkSize);
                    if (rowsBelow > 0)
                    {
                        builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), rowsBelow, outerColumns, blockWidth, -1.0, bandMatrix, fillBands + 1 + blockWidth + blockStart * leadingDim + matrixBase, leadingDim - 1, upperWork, workStart, WorkSize, 1.0, ref bandMatrix, 1 + blockWidth + (blockStart + fillBands) * leadingDim + matrixBase, leadingDim - 1);
                    }

                    if (extraRows > 0)
                    {
                        builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), extraRows, outerColumns, blockWidth, -1.0, lowerWork, workStart, WorkSize, upperWork, workStart, WorkSize, 1.0, ref bandMatrix, 1 + lowerBands + (blockStart + fillBands) * leadingDim + matrixBase, leadingDim - 1);
                    }

                    // Writes the updated triangle back; only row >= column is copied, leaving
                    // upperWork's zeros in place.
                    for (int column = 1; column <= outerColumns; column++)
                    {
                        int offset = (column + blockStart + fillBands - 1) * leadingDim + matrixBase;
                        int workOffset = column * WorkSize + workBase;
                        for (int row = column; row <= blockWidth; row++)
                        {
                            bandMatrix[row - column + 1 + offset] = upperWork[row + workOffset];
                        }
                    }
                }
            }
            else
            {
                // No columns to the right, so only the pivots are converted to row numbers in the
                // whole matrix.
                for (int index = blockStart; index <= blockStart + blockWidth - 1; index++)
                {
                    pivots[index + pivotBase] += blockStart - 1;
                }
            }

            // Going from the last block column back to the first, reverses part of the
            // interchanges in the columns left of each pivot column, so the entries return to
            // their band positions. It then copies the lowerWork triangle back into the matrix.
            for (int column = blockStart + blockWidth - 1; column >= blockStart; column--)
            {
                // Converts the now global pivot back into an offset from the diagonal, with 1
                // meaning no swap.
                pivotRow = pivots[column + pivotBase] - column + 1;
                if (pivotRow != 1)
                {
                    if (pivotRow + column - 1 < blockStart + lowerBands)
                    {
                        vectorSwapper.SwapVectors(column - blockStart, ref bandMatrix, fillBands + 1 + column - blockStart + blockStart * leadingDim + matrixBase, leadingDim - 1, ref bandMatrix, fillBands + pivotRow + column - blockStart + blockStart * leadingDim + matrixBase, leadingDim - 1);
                    }
                    else
                    {
                        vectorSwapper.SwapVectors(column - blockStart, ref bandMatrix, fillBands + 1 + column - blockStart + blockStart * leadingDim + matrixBase, leadingDim - 1, ref lowerWork, pivotRow + column - blockStart - lowerBands + WorkSize + workBase, WorkSize);
                    }
                }

                copyCount = System.Math.Min(extraRows, column - blockStart + 1);
                if (copyCount > 0)
                {
                    workspaceBuffer.CopyVector(copyCount, lowerWork, 1 + (column - blockStart + 1) * WorkSize + workBase, 1, ref bandMatrix, fillBands + lowerBands + 1 - column + blockStart + column * leadingDim + matrixBase, 1);
                }
            }
        }
    }
}

internal sealed class ResultWriter
{
    /// <summary>
    /// Merges two sorted runs that lie one after the other in values (1-based from valuesOffset)
    /// and writes their merged order into indices as positions, not values. A positive stride reads
    /// a run from its start upward; otherwise it is read from its end downward. On ties the first
    /// run goes first. For example values [1,4,2,3] with counts 2,2 and strides 1,1 give [1,3,4,2].
    /// </summary>
    public void MergeSorted(int firstCount, int secondCount, double[] values, int valuesOffset, int firstStride, int secondStride, ref int[] indices, int indicesOffset)
    {
        int position = 0;
        int first = 0;
        int second = 0;
        int firstLeft = 0;
        int secondLeft = 0;
        int valuesBase = -1 + valuesOffset;
        int indicesBase = -1 + indicesOffset;
        firstLeft = firstCount;
        secondLeft = secondCount;
        if (firstStride > 0)
        {
            first = 1;
        }
        else
        {
            first = firstCount;
        }

        if (secondStride > 0)
        {
            second = 1 + firstCount;
        }
        else
        {
            second = firstCount + secondCount;
        }

        position = 1;
        // Takes the smaller head until one run runs out; each step advances only that run.
        while (firstLeft > 0 && secondLeft > 0)
        {
            if (values[first + valuesBase] <= values[second + valuesBase])
            {
                indices[position + indicesBase] = first;
                position++;
                first += firstStride;
                firstLeft--;
                continue;
            }

            indices[position + indicesBase] = second;
            position++;
            second += secondStride;
            secondLeft--;
        }

        // One run is exhausted, so the rest of the other is appended in order without comparisons.
        if (firstLeft == 0)
        {
            for (int count = 1; count <= secondLeft; count++)
            {
                indices[position + indicesBase] = second;
                position++;
                second += secondStride;
            }

            return;
        }

        for (int count = 1; count <= firstLeft; count++)
        {
            indices[position + indicesBase] = first;
            position++;
            first += firstStride;
        }
    }
}

/// <summary>
/// Keeps a start point and an end point; the constructor sets both through the setters.
/// </summary>
internal sealed class LineSegment2
{
    private devDept.Geometry.Point3D start;
    private devDept.Geometry.Point3D end;

    public LineSegment2(devDept.Geometry.Point3D start, devDept.Geometry.Point3D end)
    {
        SetStart(start);
        SetEnd(end);
    }

    public devDept.Geometry.Point3D GetStart()
    {
        return start;
    }

    public void SetStart(devDept.Geometry.Point3D point)
    {
        start = point;
    }

    public devDept.Geometry.Point3D GetEnd()
    {
        return end;
    }

    public void SetEnd(devDept.Geometry.Point3D point)
    {
        end = point;
    }
}

/// <summary>
/// Plain record of public fields with a link to its Parent node; it has no behaviour of its own.
/// </summary>
internal sealed class SearchNode
{
    public ulong Hash;
    public ulong Signature;
    public long Cost;
    public ulong Mark;
    public long MinCost;
    public long MaxCost;
    public long Offset;
    public long Length;
    public char[] Label;
    public Frame2 Data;
    public CounterSnapshot[] Children;
    public SearchNode Parent;
}

