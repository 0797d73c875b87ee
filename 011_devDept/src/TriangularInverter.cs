/*
 * Inverts a triangular matrix in place in A, one column at a time, after checking the arguments
 * and reporting a bad one by its position. For the first Uplo code, columns go left to right, and
 * each column above the diagonal is passed with the leading block to the triangular routine and
 * then scaled. For the other Uplo code, columns go right to left, using the trailing block below.
 * With the first Diag code each diagonal entry is replaced by its reciprocal and the scale is
 * minus that reciprocal. With the other code the diagonal is left as it is and the scale is -1.
 */
using System;

internal sealed class TriangularInverter
{
    private readonly StringMatcher matcher;
    private readonly MatrixColumnScaler columnScaler;
    private readonly TriangularSolver2 triangularSolver;
    private readonly ErrorLog errorLog;

    public TriangularInverter(StringMatcher matcher, MatrixColumnScaler columnScaler, TriangularSolver2 triangularSolver, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.columnScaler = columnScaler;
        this.triangularSolver = triangularSolver;
        this.errorLog = errorLog;
    }

    public TriangularInverter()
    {
        StringMatcher sm = new StringMatcher();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        ErrorLog log = new ErrorLog();
        TriangularSolver2 solver = new TriangularSolver2(sm, log);
        matcher = sm;
        columnScaler = scaler;
        triangularSolver = solver;
        errorLog = log;
    }

    public void InvertTriangular(string Uplo, string Diag, int N, ref double[] A, int OffsetA, int LDA, ref int Info)
    {
        int j = 0;
        double ajj = 0.0;
        bool __UseDiag = false;
        bool __UseUplo = false;
        // ci maps 1-based (i, j) to A[i + j*LDA + ci], which is OffsetA + (i-1) + (j-1)*LDA.
        int ci = -1 - LDA + OffsetA;
        // Only the first characters are compared, and an empty string throws here.
        Uplo = Uplo.Substring(0, 1);
        Diag = Diag.Substring(0, 1);
        Info = 0;
        __UseUplo = matcher.IsSameInitial(Uplo, StringResources.GetString(923160912));
        __UseDiag = matcher.IsSameInitial(Diag, StringResources.GetString(923160896));
        if (!__UseUplo && !matcher.IsSameInitial(Uplo, StringResources.GetString(923160904))) {
            Info = -1;
        } else if (!__UseDiag && !matcher.IsSameInitial(Diag, StringResources.GetString(923160912))) {
            Info = -2;
        } else if (N < 0) {
            Info = -3;
        } else if (LDA < Math.Max(1, N)) {
            Info = -5;
        }
        // Info holds minus the position of the first bad argument, and the matrix is left
        // untouched in that case.
        if (Info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923158694), -Info);
            return;
        }
        if (__UseUplo) {
            for (j = 1; j <= N; j++) {
                if (__UseDiag) {
                    // For example, a diagonal entry of 4 becomes 0.25, and the column part above
                    // it is then scaled by -0.25.
                    A[j + j * LDA + ci] = 1.0 / A[j + j * LDA + ci];
                    ajj = -A[j + j * LDA + ci];
                } else {
                    ajj = -1.0;
                }
                // For j = 1 the length j-1 is 0, so the first column only gets its diagonal
                // handled.
                triangularSolver.SolveTriangular(StringResources.GetString(923160591), StringResources.GetString(923160699), Diag, j - 1, A, OffsetA, LDA, ref A, 1 + j * LDA + ci, 1);
                columnScaler.ScaleColumns(j - 1, ajj, ref A, 1 + j * LDA + ci, 1);
            }
            return;
        }
        for (j = N; j >= 1; j--) {
            if (__UseDiag) {
                A[j + j * LDA + ci] = 1.0 / A[j + j * LDA + ci];
                ajj = -A[j + j * LDA + ci];
            } else {
                ajj = -1.0;
            }
            // The last column has nothing below the diagonal, so only its diagonal is handled.
            if (j < N) {
                triangularSolver.SolveTriangular(StringResources.GetString(923160643), StringResources.GetString(923160699), Diag, N - j, A, j + 1 + (j + 1) * LDA + ci, LDA, ref A, j + 1 + j * LDA + ci, 1);
                columnScaler.ScaleColumns(N - j, ajj, ref A, j + 1 + j * LDA + ci, 1);
            }
        }
    }
}
