/*
 * Multiplies a matrix in place by the product of a set of elementary reflectors, from the left or
 * the right, plain or transposed, after checking the arguments and answering workspace-size
 * queries. ProcessBlock works in 1-based indices and picks a block size. It then either hands the
 * whole job to the emitter's unblocked routine or loops over blocks of reflectors. For each block,
 * the reader forms a triangular factor in workBuffer and the writer applies that block to the
 * matching rows or columns of the matrix.
 */
using System;

internal sealed class BlockProcessor
{
    private StringMatcher matcher;

    private BufferPool2 bufferPool;

    private WriterService writer;

    private ReaderService reader;

    private EmitterService emitter;

    private ErrorLog errorLog;

    /// <summary>
    /// Triangular factor for one block, with leading dimension 65, so 64 * 65 = 4160 elements hold
    /// the largest block of 64 reflectors.
    /// </summary>
    private double[] workBuffer = new double[4160];

    /// <summary>
    /// Takes services that are already built; the parameterless constructor below builds its own
    /// set instead.
    /// </summary>
    public BlockProcessor(StringMatcher matcher, BufferPool2 bufferPool, WriterService writer, ReaderService reader, EmitterService emitter, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.writer = writer;
        this.reader = reader;
        this.emitter = emitter;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds the service graph locally, giving one StringMatcher and one ErrorLog instance to
    /// every service that takes them.
    /// </summary>
    public BlockProcessor()
    {
        StringMatcher stringMatcher = new StringMatcher();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timerSource = new TimerSource();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ErrorLog log = new ErrorLog();
        Buffer3 buffer = new Buffer3();
        BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
        Builder builder = new Builder(stringMatcher, log);
        GradientCalc gradient = new GradientCalc(stringMatcher, log);
        WriterService writerService = new WriterService(stringMatcher, workspace, builder, gradient, log);
        MatrixMultiplier multiplier = new MatrixMultiplier(stringMatcher, log);
        TriangularSolver2 solver = new TriangularSolver2(stringMatcher, log);
        ReaderService readerService = new ReaderService(multiplier, solver, log, stringMatcher);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        Dispatcher dispatcher = new Dispatcher(buffer, workspace, multiplier, bandMultiplier, stringMatcher);
        EmitterService emitterService = new EmitterService(stringMatcher, dispatcher, log);
        matcher = stringMatcher;
        bufferPool = pool;
        writer = writerService;
        reader = readerService;
        emitter = emitterService;
        errorLog = log;
    }

    public void ProcessBlock(string side, string trans, int rows, int columns, int count, int length, double[] reflectors, int reflectorsOffset, int reflectorsStride, double[] tau, int tauOffset, ref double[] matrix, int matrixOffset, int matrixStride, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int index = 0;
        bool left = false;
        bool notTransposed = false;
        bool query = false;
        int orderCount = 0;
        int workWidth = 0;
        int optimalWork = 0;
        int blockSize = 0;
        int minBlock = 0;
        int workStride = 0;
        int requiredWork = 0;
        int start = 0;
        int end = 0;
        int step = 0;
        int currentBlock = 0;
        int reflectorStart = 0;
        int rowStart = 0;
        int columnStart = 0;
        int subRows = 0;
        int subColumns = 0;
        int unblockedInfo = 0;
        string blockTrans = new string(' ', 1);
        // Each shift folds the array offset and the 1-based origin into one value, so element (i,
        // j) of a column-major array sits at i + j * stride + shift; with offset 0 and stride 10,
        // element (1, 1) maps to index 0.
        int reflectorsShift = -1 - reflectorsStride + reflectorsOffset;
        int tauShift = -1 + tauOffset;
        int matrixShift = -1 - matrixStride + matrixOffset;
        int workShift = -1 + workOffset;
        // Only the first character of side and of trans takes part in the comparisons below.
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        left = matcher.ulv(side, StringResources.GetString(923160904));
        notTransposed = matcher.ulv(trans, StringResources.GetString(923160896));
        // A work length of -1 asks only for the optimal workspace size, which is written to the
        // first work element.
        query = workLength == -1;
        // orderCount bounds count, and workWidth is the other matrix dimension, which is also the
        // smallest workspace accepted.
        if (left)
        {
            orderCount = rows;
            workWidth = Math.Max(1, columns);
        }
        else
        {
            orderCount = columns;
            workWidth = Math.Max(1, rows);
        }
        // Checks run in a fixed order and the first failure wins, with a distinct negative code
        // for each bad argument.
        if (!left && !matcher.ulv(side, StringResources.GetString(923160765)))
        {
            info = -1;
        }
        else if (!notTransposed && !matcher.ulv(trans, StringResources.GetString(923160620)))
        {
            info = -2;
        }
        else if (rows < 0)
        {
            info = -3;
        }
        else if (columns < 0)
        {
            info = -4;
        }
        else if (count < 0 || count > orderCount)
        {
            info = -5;
        }
        else if (length < 0 || (left && length > rows) || (!left && length > columns))
        {
            info = -6;
        }
        else if (reflectorsStride < Math.Max(1, count))
        {
            info = -8;
        }
        else if (matrixStride < Math.Max(1, rows))
        {
            info = -11;
        }
        if (info == 0)
        {
            if (rows == 0 || columns == 0)
            {
                optimalWork = 1;
            }
            else
            {
                // Block size comes from the pool query with selector 1, capped at 64 so the factor
                // fits in workBuffer; with workWidth 100 and blockSize 64 the optimal workspace is
                // 6400.
                blockSize = Math.Min(64, bufferPool.jcg(1, StringResources.GetString(923160213), side + trans, rows, columns, count, -1));
                optimalWork = workWidth * blockSize;
            }
            work[1 + workShift] = optimalWork;
            // A real run needs at least workWidth work elements, but a size query skips this
            // check.
            if (workLength < Math.Max(1, workWidth) && !query)
            {
                info = -13;
            }
        }
        if (info != 0)
        {
            // The error is reported with the positive code, and the method returns with the matrix
            // untouched.
            errorLog.ReportIllegalValue(StringResources.GetString(923159006), -info);
            return;
        }
        if (query)
        {
            return;
        }
        // An empty matrix leaves nothing to apply, so only a workspace size of 1 is reported.
        if (rows == 0 || columns == 0)
        {
            work[1 + workShift] = 1.0;
            return;
        }
        minBlock = 2;
        workStride = workWidth;
        // If the work array cannot hold blockSize columns of workWidth, the block shrinks to what
        // fits and a minimum block comes from pool selector 2, raised to at least 2; for example,
        // workWidth 100 with workLength 3000 gives blockSize 30.
        if (blockSize > 1 && blockSize < count)
        {
            requiredWork = workWidth * blockSize;
            if (workLength < requiredWork)
            {
                blockSize = workLength / workStride;
                minBlock = Math.Max(2, bufferPool.jcg(2, StringResources.GetString(923160213), side + trans, rows, columns, count, -1));
            }
        }
        else
        {
            requiredWork = workWidth;
        }
        // A block below minBlock, or one block covering all count reflectors, goes to the
        // emitter's unblocked routine, whose status lands in unblockedInfo and is not copied to
        // info.
        if (blockSize < minBlock || blockSize >= count)
        {
            emitter.wdk(side, trans, rows, columns, count, length, reflectors, reflectorsOffset, reflectorsStride, tau, tauOffset, ref matrix, matrixOffset, matrixStride, ref work, workOffset, ref unblockedInfo);
        }
        else
        {
            // Forward order applies for left-transposed and right-plain calls, backward order
            // otherwise; with count 130 and blockSize 64, forward visits 1, 65, 129, while
            // backward starts at (129 / 64) * 64 + 1 = 129 and visits 129, 65, 1.
            if ((left && !notTransposed) || (!left && notTransposed))
            {
                start = 1;
                end = count;
                step = blockSize;
            }
            else
            {
                start = (count - 1) / blockSize * blockSize + 1;
                end = 1;
                step = -blockSize;
            }
            // The reflectors take up the last length columns, from reflectorStart on; the
            // dimension that is not cut down per block stays at full size.
            if (left)
            {
                subColumns = columns;
                columnStart = 1;
                reflectorStart = rows - length + 1;
            }
            else
            {
                subRows = rows;
                rowStart = 1;
                reflectorStart = columns - length + 1;
            }
            // The block update receives the opposite of trans, namely the other of the two values
            // accepted for it.
            if (notTransposed)
            {
                MathUtil.fom(ref blockTrans, StringResources.GetString(923160620));
            }
            else
            {
                MathUtil.fom(ref blockTrans, StringResources.GetString(923160896));
            }
            index = start;
            while ((step >= 0) ? (index <= end) : (index >= end))
            {
                // The last block may be short: with count 130, index 129 gives a block of 2.
                currentBlock = Math.Min(blockSize, count - index + 1);
                // Forms the triangular factor of reflectors index through index + currentBlock -
                // 1, which are rows of the reflector array starting at column reflectorStart, into
                // workBuffer with leading dimension 65.
                reader.lrp(StringResources.GetString(923160085), StringResources.GetString(923160375), length, currentBlock, reflectors, index + reflectorStart * reflectorsStride + reflectorsShift, reflectorsStride, tau, index + tauShift, ref workBuffer, 0, 65);
                // On the left a block updates rows index..rows; on the right it updates columns
                // index..columns.
                if (left)
                {
                    subRows = rows - index + 1;
                    rowStart = index;
                }
                else
                {
                    subColumns = columns - index + 1;
                    columnStart = index;
                }
                // Applies the block to that submatrix, using work from workOffset with stride
                // workWidth as scratch space.
                writer.jtt(side, blockTrans, StringResources.GetString(923160085), StringResources.GetString(923160375), subRows, subColumns, currentBlock, length, reflectors, index + reflectorStart * reflectorsStride + reflectorsShift, reflectorsStride, workBuffer, 0, 65, ref matrix, rowStart + columnStart * matrixStride + matrixShift, matrixStride, ref work, workOffset, workStride);
                index += step;
            }
        }
        // The first work element served as scratch space, so the optimal size is stored there
        // again on exit.
        work[1 + workShift] = optimalWork;
    }
}
