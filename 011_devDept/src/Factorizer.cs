using System;
using System.Text;
/// <summary>
/// Builds the orthogonal matrix defined by n-1 elementary reflectors held in a and tau, overwriting
/// a with it. Factorize checks the arguments and answers workspace-size queries. It then moves the
/// reflector vectors one column over, so that they form an (n-1)-order problem, and fills the freed
/// row and column with the identity pattern. That block goes to BlockReflector when storage is
/// upper and to OrderingOptions otherwise. The block size resolved by BufferPool2 sets the optimal
/// workspace reported in work(1).
/// </summary>
internal sealed class Factorizer
{
    private StringMatcher matcher;
    private BufferPool2 bufferPool;
    private BlockReflector reflector;
    private OrderingOptions ordering;
    private ErrorLog errorLog;
    public Factorizer(StringMatcher matcher, BufferPool2 bufferPool, BlockReflector reflector, OrderingOptions ordering, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.reflector = reflector;
        this.ordering = ordering;
        this.errorLog = errorLog;
    }
    /// <summary>
    /// Wires the helpers by hand, sharing one StringMatcher, one ErrorLog and one BufferPool2 among
    /// every collaborator that takes them.
    /// </summary>
    public Factorizer()
    {
        StringMatcher matcher = new StringMatcher();
        ArrayPool pool = new ArrayPool();
        TimerSource timer = new TimerSource();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ErrorLog errorLog = new ErrorLog();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        BufferPool2 bufferPool = new BufferPool2(pool, timer);
        Builder builder = new Builder(matcher, errorLog);
        GradientCalc gradient = new GradientCalc(matcher, errorLog);
        Assembler2 assembler = new Assembler2(matcher, workspace, builder, gradient);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
        TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, errorLog);
        ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, matcher);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        LeastSquaresSolver leastSquares = new LeastSquaresSolver(updater, scaler, errorLog);
        BlockReflector reflector = new BlockReflector(assembler, columnSolver, leastSquares, errorLog, bufferPool);
        QrDecomposer qr = new QrDecomposer(updater, scaler, errorLog);
        OrderingOptions ordering = new OrderingOptions(assembler, columnSolver, qr, errorLog, bufferPool);
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.reflector = reflector;
        this.ordering = ordering;
        this.errorLog = errorLog;
    }
    public void Factorize(string uplo, int n, ref double[] a, int aStart, int lda, double[] tau, int tauStart, ref double[] work, int workStart, int lwork, ref int info)
    {
        bool upper = false;
        bool query = false;
        int row;
        row = 0;
        int column = 0;
        int target = 0;
        int sourceColumn = 0;
        int lastColumn = 0;
        int previous = 0;
        int optimalSize = 0;
        int blockSize = 0;
        int status = 0;
        // Offsets give 1-based column-major access: a(i, j) is a[i + j*lda + aOffset] and work(1)
        // is work[workStart].
        int aOffset = -1 - lda + aStart;
        int workOffset = -1 + workStart;
        uplo = uplo.Substring(0, 1);
        info = 0;
        // lwork = -1 is a workspace query: after validation only the optimal size is written to
        // work(1) and a is left as it is.
        query = (lwork == -1);
        upper = this.matcher.IsSameInitial(uplo, StringResources.GetString(923160912));
        if (!upper && !this.matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
        {
            info = -1;
        }
        else if (n < 0)
        {
            info = -2;
        }
        else if (lda < global::System.Math.Max(1, n))
        {
            info = -4;
        }
        else if (lwork < global::System.Math.Max(1, n - 1) && !query)
        {
            info = -7;
        }
        if (info == 0)
        {
            if (upper)
            {
                blockSize = this.bufferPool.ResolveParameter(1, StringResources.GetString(923159110), StringResources.GetString(923160859), n - 1, n - 1, n - 1, -1);
            }
            else
            {
                blockSize = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160070), StringResources.GetString(923160859), n - 1, n - 1, n - 1, -1);
            }
            // The optimal workspace is one block-sized panel per column of the (n-1)-order
            // problem; for n = 10 and a block size of 32 that is 9 * 32 = 288.
            optimalSize = global::System.Math.Max(1, n - 1) * blockSize;
            work[1 + workOffset] = optimalSize;
        }
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923159097), -info);
            return;
        }
        if (query)
        {
            return;
        }
        if (n == 0)
        {
            work[1 + workOffset] = 1.0;
            return;
        }
        // Upper storage: for j = 1 to n-1, rows 1 to j-1 of column j+1 move one column left and
        // row n is cleared. Going left to right reads each source column before it is overwritten;
        // for n = 4, column 3 takes rows 1 and 2 from column 4.
        if (upper)
        {
            column = 1;
            while (column <= n - 1)
            {
                target = column * lda + aOffset;
                sourceColumn = (column + 1) * lda + aOffset;
                row = 1;
                while (row <= column - 1)
                {
                    a[row + target] = a[row + sourceColumn];
                    row++;
                }
                a[n + column * lda + aOffset] = 0.0;
                column++;
            }
            // The last row and column become those of the identity, so only the leading
            // (n-1)-by-(n-1) block is left for the reflector routine.
            lastColumn = n * lda + aOffset;
            row = 1;
            while (row <= n - 1)
            {
                a[row + lastColumn] = 0.0;
                row++;
            }
            a[n + n * lda + aOffset] = 1.0;
            this.reflector.ApplyBlockReflectors(n - 1, n - 1, n - 1, ref a, aStart, lda, tau, tauStart, ref work, workStart, lwork, ref status);
        }
        else
        {
            // Lower storage: vectors move one column right, so columns run from n down to 2 and
            // column j-1 is read before it is replaced; row 1 of each moved column is cleared.
            column = n;
            while (column >= 2)
            {
                a[1 + column * lda + aOffset] = 0.0;
                target = column * lda + aOffset;
                previous = (column - 1) * lda + aOffset;
                row = column + 1;
                while (row <= n)
                {
                    a[row + target] = a[row + previous];
                    row++;
                }
                column--;
            }
            // The first row and column become those of the identity. The trailing block starts at
            // (2, 2), which is aStart + 1 + lda, and is generated only when n exceeds 1.
            a[1 + lda + aOffset] = 1.0;
            previous = lda + aOffset;
            row = 2;
            while (row <= n)
            {
                a[row + previous] = 0.0;
                row++;
            }
            if (n > 1)
            {
                this.ordering.ApplyBlockedUpdate(n - 1, n - 1, n - 1, ref a, 2 + 2 * lda + aOffset, lda, tau, tauStart, ref work, workStart, lwork, ref status);
            }
        }
        // work(1) is set again after the delegate call, which received work as its workspace.
        work[1 + workOffset] = optimalSize;
    }
}
