/// <summary>
/// Unblocked RQ factorization of a rows x cols matrix: on return the upper trapezoid ending at the
/// last column holds R and the rest of each of the last min(rows, cols) rows, with tau, holds the
/// elementary reflectors. info is 0, or minus the position of the first bad argument.
/// </summary>
internal sealed class BlockSolverCore
{
    private MatrixUpdater updater;
    private Dispatcher2 dispatcher;
    private ErrorLog log;

    public BlockSolverCore(MatrixUpdater updater, Dispatcher2 dispatcher, ErrorLog log)
    {
        this.updater = updater;
        this.dispatcher = dispatcher;
        this.log = log;
    }

    public void Factor(int rows, int cols, ref double[] a, int aOffset, int lda, ref double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
    {
        int shift = -1 - lda + aOffset;
        int tauShift = -1 + tauOffset;
        info = 0;
        if (rows < 0) info = -1;
        else if (cols < 0) info = -2;
        else if (lda < System.Math.Max(1, rows)) info = -4;
        if (info != 0)
        {
            log.ReportIllegalValue("DGERQ2", -info);
            return;
        }
        int k = System.Math.Min(rows, cols);
        for (int i = k; i >= 1; i--)
        {
            int row = rows - k + i;
            int col = cols - k + i;
            // Reflector H(i) annihilates A(row, 1 .. col - 1).
            dispatcher.GenerateReflector(col, ref a[row + col * lda + shift], ref a, row + lda + shift, lda, ref tau[i + tauShift]);
            // H(i) is applied to A(1 .. row - 1, 1 .. col) from the right.
            double diagonal = a[row + col * lda + shift];
            a[row + col * lda + shift] = 1.0;
            updater.ApplyUpdate("Right", row - 1, col, a, row + lda + shift, lda, tau[i + tauShift], ref a, aOffset, lda, ref work, workOffset);
            a[row + col * lda + shift] = diagonal;
        }
    }
}
