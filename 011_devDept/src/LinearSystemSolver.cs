/*
 * Solves a triangular linear system, with the matrix or its transpose, while rescaling the
 * right-hand side so that no intermediate value overflows; it also parses a text record and marks
 * its reference fields against a list of entities. SolveScaled first checks its flag strings and
 * sizes. It then builds or reads per-column off-diagonal sums and estimates how large the solution
 * can grow. From that estimate it either passes the whole solve to the triangular solver or runs
 * its own guarded substitution loop. The returned scale says which multiple of the right-hand side
 * x solves for, and cnorm is unscaled again on return.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

/// <summary>
/// Holds the collaborators the solve needs: flag matching, index search, absolute sums, dot
/// products, machine parameters, scaled vector addition, vector scaling, the plain triangular solve
/// and error reporting. The class assigns them only in its constructors.
/// </summary>
internal sealed class LinearSystemSolver
{
    private StringMatcher _matcher;

    private PivotFinder _pivotFinder;

    private AbsoluteSumCalculator _absoluteSum;

    private VectorMath2 _vectorMath;

    /// <summary>
    /// Read only through GetParameter, to derive smlnum and bignum in SolveScaled.
    /// </summary>
    private AdapterFactory _machine;

    private Buffer3 _scaledAdder;

    private MatrixColumnScaler _scaler;

    /// <summary>
    /// Runs the unguarded solve when the growth estimate shows that no rescaling is needed.
    /// </summary>
    private MixerSource _triangularSolver;

    private ErrorLog _errorLog;

    /// <summary>
    /// Stores the given collaborators as they are, with no null checks, so a null one fails only
    /// when SolveScaled reaches its first use.
    /// </summary>
    public LinearSystemSolver(StringMatcher matcher, PivotFinder pivotFinder, AbsoluteSumCalculator absoluteSum, VectorMath2 vectorMath, AdapterFactory machine, Buffer3 scaledAdder, MatrixColumnScaler scaler, MixerSource triangularSolver, ErrorLog errorLog)
    {
        _matcher = matcher;
        _pivotFinder = pivotFinder;
        _absoluteSum = absoluteSum;
        _vectorMath = vectorMath;
        _machine = machine;
        _scaledAdder = scaledAdder;
        _scaler = scaler;
        _triangularSolver = triangularSolver;
        _errorLog = errorLog;
    }

    /// <summary>
    /// Builds a default graph: one Context is shared by MachineParameters, ArrayReader,
    /// LevelEstimator and the Pipeline built from them, and one StringMatcher is shared by this
    /// class, the AdapterFactory and the MixerSource, which also receives the same ErrorLog.
    /// </summary>
    public LinearSystemSolver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog errorLog;
        PivotFinder pivotFinder = new PivotFinder();
        AbsoluteSumCalculator absoluteSum = new AbsoluteSumCalculator();
        VectorMath2 vectorMath = new VectorMath2();
        Context context = new Context();
        Buffer3 scaledAdder = new Buffer3();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        errorLog = new ErrorLog();
        MachineParameters parameters = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, parameters, reader, estimator);
        AdapterFactory machine = new AdapterFactory(matcher, pipeline);
        MixerSource triangularSolver = new MixerSource(matcher, errorLog);
        _matcher = matcher;
        _pivotFinder = pivotFinder;
        _absoluteSum = absoluteSum;
        _vectorMath = vectorMath;
        _machine = machine;
        _scaledAdder = scaledAdder;
        _scaler = scaler;
        _triangularSolver = triangularSolver;
        _errorLog = errorLog;
    }

    /// <summary>
    /// Overwrites x with the solution of the triangular system in a, or of its transpose. On return
    /// x solves the system for scale times the original right-hand side: scale is 1 when nothing
    /// was rescaled and 0 after a zero diagonal. A negative info gives the position of the first
    /// invalid argument.
    /// </summary>
    public void SolveScaled(string uplo, string trans, string diag, string normin, int n, double[] a, int aOffset, int lda, ref double[] x, int xOffset, ref double scale, ref double[] cnorm, int cnormOffset, ref int info)
    {
        bool upper;
        bool notran;
        bool nounit;
        int j;
        int i;
        int jfirst = 0;
        int jlast = 0;
        int jinc = 0;
        int imax;
        int columnBase;
        double smlnum;
        double bignum;
        double tscal;
        double tmax;
        double xmax;
        double xbnd;
        double grow = 0.0;
        double tjj;
        double tjjs = 0.0;
        double xj;
        double rec;
        double uscal;
        double sumj;
        // These shifts turn 1-based (row, column) pairs into flat indices. Element (i, j) is a[i +
        // j*lda + aShift], so (1, 1) maps to aOffset, (2, 1) maps to aOffset + 1, and each column
        // starts lda entries after the previous one.
        int aShift = -1 - lda + aOffset;
        int xShift = -1 + xOffset;
        int cnormShift = -1 + cnormOffset;
        // Only the first character of each flag is kept. An empty string throws here, because
        // Substring(0, 1) needs at least one character.
        uplo = uplo.Substring(0, 1);
        trans = trans.Substring(0, 1);
        diag = diag.Substring(0, 1);
        normin = normin.Substring(0, 1);
        info = 0;
        // upper selects the part above the diagonal: when it is set, the column sums and updates
        // below read rows 1..j-1 of column j.
        upper = _matcher.IsSameInitial(uplo, StringResources.GetString(923160912));
        notran = _matcher.IsSameInitial(trans, StringResources.GetString(923160896));
        nounit = _matcher.IsSameInitial(diag, StringResources.GetString(923160896));
        // Checks run in argument order and stop at the first failure, so only one code is
        // reported; for example, a bad trans together with a negative n still gives -2.
        if (!upper && !_matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
        {
            info = -1;
        }
        else if (!notran && !_matcher.IsSameInitial(trans, StringResources.GetString(923160620)) && !_matcher.IsSameInitial(trans, StringResources.GetString(923160612)))
        {
            info = -2;
        }
        else if (!nounit && !_matcher.IsSameInitial(diag, StringResources.GetString(923160912)))
        {
            info = -3;
        }
        else if (!_matcher.IsSameInitial(normin, StringResources.GetString(923159170)) && !_matcher.IsSameInitial(normin, StringResources.GetString(923160896)))
        {
            info = -4;
        }
        else if (n < 0)
        {
            info = -5;
        }
        else if (lda < System.Math.Max(1, n))
        {
            // Argument 6 is the array a, which has no check here, so an lda failure is reported as
            // -7.
            info = -7;
        }
        if (info != 0)
        {
            // The error log receives the positive argument position, and x, scale and cnorm are
            // left untouched.
            _errorLog.ReportIllegalValue(StringResources.GetString(923159162), -info);
            return;
        }
        if (n == 0)
        {
            return;
        }
        // bignum is the reciprocal of smlnum. Together they bound which magnitudes can safely be
        // divided or accumulated in the rest of the method.
        smlnum = _machine.GetParameter(StringResources.GetString(923160784)) / _machine.GetParameter(StringResources.GetString(923159813));
        bignum = 1.0 / smlnum;
        scale = 1.0;
        // When normin matches this string the off-diagonal column sums are computed here;
        // otherwise cnorm must already hold them from the caller.
        if (_matcher.IsSameInitial(normin, StringResources.GetString(923160896)))
        {
            if (upper)
            {
                for (j = 1; j <= n; j++)
                {
                    // In the upper case cnorm(j) sums |a(i, j)| for i = 1..j-1, so for j = 3 it
                    // covers a(1,3) and a(2,3), and for j = 1 the count passed is 0.
                    cnorm[j + cnormShift] = _absoluteSum.ComputeAbsoluteSum(j - 1, a, 1 + j * lda + aShift, 1);
                }
            }
            else
            {
                for (j = 1; j <= n - 1; j++)
                {
                    // In the lower case cnorm(j) covers rows j+1..n of column j, starting at
                    // a(j+1, j). The last column has nothing below its diagonal, so its entry is
                    // set to 0 directly.
                    cnorm[j + cnormShift] = _absoluteSum.ComputeAbsoluteSum(n - j, a, j + 1 + j * lda + aShift, 1);
                }
                cnorm[n + cnormShift] = 0.0;
            }
        }
        // tmax is the cnorm entry at the index FindPivotIndex returns, read as 1-based through
        // cnormShift.
        imax = _pivotFinder.FindPivotIndex(n, cnorm, cnormOffset, 1);
        tmax = cnorm[imax + cnormShift];
        if (tmax <= bignum)
        {
            tscal = 1.0;
        }
        else
        {
            // When tmax exceeds bignum the triangle is treated as multiplied by tscal, which
            // brings tmax down to exactly bignum, since tmax / (smlnum * tmax) = 1/smlnum. Only
            // cnorm is scaled here; matrix entries are multiplied by tscal as they are used.
            tscal = 1.0 / (smlnum * tmax);
            _scaler.ScaleColumns(n, tscal, ref cnorm, cnormOffset, 1);
        }
        // xmax is |x| at the index FindPivotIndex returns, and xbnd starts from it as the running
        // bound on the solution size.
        j = _pivotFinder.FindPivotIndex(n, x, xOffset, 1);
        xmax = System.Math.Abs(x[j + xShift]);
        xbnd = xmax;
        bool boundReached = false;
        // Without transpose, an upper matrix is solved from the last row upward and a lower matrix
        // from the first row downward; the transposed branch reverses both directions.
        if (notran)
        {
            if (upper)
            {
                jfirst = n;
                jlast = 1;
                jinc = -1;
            }
            else
            {
                jfirst = 1;
                jlast = n;
                jinc = 1;
            }
            // After the triangle is rescaled, grow is set to 0 so that the later test grow * tscal
            // > smlnum fails for any positive smlnum and the guarded loop runs.
            if (tscal != 1.0)
            {
                grow = 0.0;
            }
            else if (nounit)
            {
                // grow bounds the reciprocal of the largest value the solve can produce. Each step
                // multiplies it by tjj / (tjj + cnorm(j)), the most a column can shrink it; for
                // example, tjj = 1 and cnorm(j) = 3 cut grow to a quarter.
                grow = 1.0 / System.Math.Max(xbnd, smlnum);
                xbnd = grow;
                j = jfirst;
                while (jinc >= 0 ? j <= jlast : j >= jlast)
                {
                    // Once grow reaches smlnum the estimate is of no use. The loop stops with grow
                    // that small, so the guarded path is taken.
                    if (grow <= smlnum)
                    {
                        boundReached = true;
                        break;
                    }
                    tjj = System.Math.Abs(a[j + j * lda + aShift]);
                    xbnd = System.Math.Min(xbnd, System.Math.Min(1.0, tjj) * grow);
                    // A diagonal plus column sum below smlnum makes the ratio unreliable, so grow
                    // drops to 0, which forces the guarded path.
                    if (tjj + cnorm[j + cnormShift] >= smlnum)
                    {
                        grow *= tjj / (tjj + cnorm[j + cnormShift]);
                    }
                    else
                    {
                        grow = 0.0;
                    }
                    j += jinc;
                }
                if (!boundReached)
                {
                    // When the loop runs to the end, the bound on x itself becomes the growth
                    // estimate.
                    grow = xbnd;
                }
            }
            else
            {
                // With a unit diagonal each column can multiply the size by at most 1 + cnorm(j),
                // so grow starts at no more than 1 and is divided by that factor at each step.
                grow = System.Math.Min(1.0, 1.0 / System.Math.Max(xbnd, smlnum));
                j = jfirst;
                while (jinc >= 0 ? j <= jlast : j >= jlast)
                {
                    if (grow <= smlnum)
                    {
                        break;
                    }
                    grow *= 1.0 / (1.0 + cnorm[j + cnormShift]);
                    j += jinc;
                }
            }
        }
        else
        {
            if (upper)
            {
                jfirst = 1;
                jlast = n;
                jinc = 1;
            }
            else
            {
                jfirst = n;
                jlast = 1;
                jinc = -1;
            }
            if (tscal != 1.0)
            {
                grow = 0.0;
            }
            else if (nounit)
            {
                // In the transposed solve each step subtracts a dot product bounded by cnorm(j)
                // times the current size. So grow is limited by xbnd / (1 + cnorm(j)), and xbnd
                // shrinks by tjj / (1 + cnorm(j)) only when the diagonal is the smaller of the
                // two.
                grow = 1.0 / System.Math.Max(xbnd, smlnum);
                xbnd = grow;
                j = jfirst;
                while (jinc >= 0 ? j <= jlast : j >= jlast)
                {
                    if (grow <= smlnum)
                    {
                        boundReached = true;
                        break;
                    }
                    xj = 1.0 + cnorm[j + cnormShift];
                    grow = System.Math.Min(grow, xbnd / xj);
                    tjj = System.Math.Abs(a[j + j * lda + aShift]);
                    if (xj > tjj)
                    {
                        xbnd *= tjj / xj;
                    }
                    j += jinc;
                }
                if (!boundReached)
                {
                    // Without an early stop, grow keeps the smaller of the two bounds.
                    grow = System.Math.Min(grow, xbnd);
                }
            }
            else
            {
                grow = System.Math.Min(1.0, 1.0 / System.Math.Max(xbnd, smlnum));
                j = jfirst;
                while (jinc >= 0 ? j <= jlast : j >= jlast)
                {
                    if (grow <= smlnum)
                    {
                        break;
                    }
                    xj = 1.0 + cnorm[j + cnormShift];
                    grow /= xj;
                    j += jinc;
                }
            }
        }
        // Above smlnum no intermediate value can overflow, so the plain solve runs and scale stays
        // 1. Otherwise every step below is guarded and x is rescaled as needed.
        if (grow * tscal > smlnum)
        {
            _triangularSolver.SolveTriangular(uplo, trans, diag, n, a, aOffset, lda, ref x, xOffset, 1);
        }
        else
        {
            // x itself is first brought under bignum and the factor is recorded in scale; for
            // example, xmax = 4 * bignum gives scale 0.25.
            if (xmax > bignum)
            {
                scale = bignum / xmax;
                _scaler.ScaleColumns(n, scale, ref x, xOffset, 1);
                xmax = bignum;
            }
            if (notran)
            {
                j = jfirst;
                while (jinc >= 0 ? j <= jlast : j >= jlast)
                {
                    xj = System.Math.Abs(x[j + xShift]);
                    bool skipDivision = false;
                    // With a unit diagonal and no rescaling the division by 1 is skipped; when
                    // rescaling is active, the divisor is tscal itself.
                    if (nounit)
                    {
                        tjjs = a[j + j * lda + aShift] * tscal;
                    }
                    else
                    {
                        tjjs = tscal;
                        skipDivision = tscal == 1.0;
                    }
                    if (!skipDivision)
                    {
                        tjj = System.Math.Abs(tjjs);
                        if (tjj > smlnum)
                        {
                            // Dividing by a diagonal below 1 can overflow when xj > tjj * bignum,
                            // so all of x is first scaled by 1/xj, which brings |x(j)| to 1.
                            if (tjj < 1.0 && xj > tjj * bignum)
                            {
                                rec = 1.0 / xj;
                                _scaler.ScaleColumns(n, rec, ref x, xOffset, 1);
                                scale = rec * scale;
                                xmax *= rec;
                            }
                            x[j + xShift] /= tjjs;
                            xj = System.Math.Abs(x[j + xShift]);
                        }
                        else if (tjj > 0.0)
                        {
                            // For a tiny nonzero diagonal the factor tjj * bignum / xj keeps
                            // x(j)/tjj at most bignum. Dividing by cnorm(j) when it exceeds 1 also
                            // keeps the following column update within range.
                            if (xj > tjj * bignum)
                            {
                                rec = tjj * bignum / xj;
                                if (cnorm[j + cnormShift] > 1.0)
                                {
                                    rec /= cnorm[j + cnormShift];
                                }
                                _scaler.ScaleColumns(n, rec, ref x, xOffset, 1);
                                scale = rec * scale;
                                xmax *= rec;
                            }
                            x[j + xShift] /= tjjs;
                            xj = System.Math.Abs(x[j + xShift]);
                        }
                        else
                        {
                            // On a zero diagonal, x becomes the unit vector at j, scale becomes 0,
                            // and the sweep continues with that vector.
                            for (i = 1; i <= n; i++)
                            {
                                x[i + xShift] = 0.0;
                            }
                            x[j + xShift] = 1.0;
                            xj = 1.0;
                            scale = 0.0;
                            xmax = 0.0;
                        }
                    }
                    // Before the column update, xmax + xj * cnorm(j) must stay under bignum; if it
                    // would not, x is halved, and also divided by xj when xj > 1. For example, xj
                    // = 4, xmax = 1 and cnorm(j) = bignum/2 fail the test, and x is scaled by 1/8.
                    if (xj > 1.0)
                    {
                        rec = 1.0 / xj;
                        if (cnorm[j + cnormShift] > (bignum - xmax) * rec)
                        {
                            rec *= 0.5;
                            _scaler.ScaleColumns(n, rec, ref x, xOffset, 1);
                            scale = rec * scale;
                        }
                    }
                    else if (xj * cnorm[j + cnormShift] > bignum - xmax)
                    {
                        _scaler.ScaleColumns(n, 0.5, ref x, xOffset, 1);
                        scale = 0.5 * scale;
                    }
                    if (upper)
                    {
                        if (j > 1)
                        {
                            // In the upper case rows 1..j-1 of column j are updated with tscal
                            // applied to the entries. xmax is then recomputed only over the
                            // entries still to be solved.
                            _scaledAdder.Apply(j - 1, -x[j + xShift] * tscal, a, 1 + j * lda + aShift, 1, ref x, xOffset, 1);
                            i = _pivotFinder.FindPivotIndex(j - 1, x, xOffset, 1);
                            xmax = System.Math.Abs(x[i + xShift]);
                        }
                    }
                    else if (j < n)
                    {
                        _scaledAdder.Apply(n - j, -x[j + xShift] * tscal, a, j + 1 + j * lda + aShift, 1, ref x, j + 1 + xShift, 1);
                        // The index returned here is relative to x(j+1), so adding j makes it
                        // absolute; for example, j = 3 and a relative index of 2 give x(5).
                        i = j + _pivotFinder.FindPivotIndex(n - j, x, j + 1 + xShift, 1);
                        xmax = System.Math.Abs(x[i + xShift]);
                    }
                    j += jinc;
                }
            }
            else
            {
                j = jfirst;
                while (jinc >= 0 ? j <= jlast : j >= jlast)
                {
                    xj = System.Math.Abs(x[j + xShift]);
                    uscal = tscal;
                    // The dot product can reach cnorm(j) * xmax. If that could exceed bignum - xj,
                    // x is scaled by half of 1/max(xmax, 1). When the diagonal exceeds 1, its
                    // reciprocal is folded into uscal and rec grows by tjj, because x(j) will then
                    // be divided before the subtraction.
                    rec = 1.0 / System.Math.Max(xmax, 1.0);
                    if (cnorm[j + cnormShift] > (bignum - xj) * rec)
                    {
                        rec *= 0.5;
                        if (nounit)
                        {
                            tjjs = a[j + j * lda + aShift] * tscal;
                        }
                        else
                        {
                            tjjs = tscal;
                        }
                        tjj = System.Math.Abs(tjjs);
                        if (tjj > 1.0)
                        {
                            rec = System.Math.Min(1.0, rec * tjj);
                            uscal /= tjjs;
                        }
                        if (rec < 1.0)
                        {
                            _scaler.ScaleColumns(n, rec, ref x, xOffset, 1);
                            scale = rec * scale;
                            xmax *= rec;
                        }
                    }
                    sumj = 0.0;
                    // When uscal is 1 the matrix needs no scaling, so the dot product helper is
                    // used; otherwise each entry is multiplied by uscal in the loops below.
                    if (uscal == 1.0)
                    {
                        if (upper)
                        {
                            sumj = _vectorMath.DotProduct(j - 1, a, 1 + j * lda + aShift, 1, x, xOffset, 1);
                        }
                        else if (j < n)
                        {
                            sumj = _vectorMath.DotProduct(n - j, a, j + 1 + j * lda + aShift, 1, x, j + 1 + xShift, 1);
                        }
                    }
                    else if (upper)
                    {
                        columnBase = j * lda + aShift;
                        for (i = 1; i <= j - 1; i++)
                        {
                            sumj += a[i + columnBase] * uscal * x[i + xShift];
                        }
                    }
                    else if (j < n)
                    {
                        columnBase = j * lda + aShift;
                        for (i = j + 1; i <= n; i++)
                        {
                            sumj += a[i + columnBase] * uscal * x[i + xShift];
                        }
                    }
                    // When uscal equals tscal the diagonal was not folded in, so x(j) - sumj is
                    // divided using the same guards as the non-transposed loop. Otherwise sumj
                    // already carries 1/tjjs, and x(j) is divided first.
                    if (uscal == tscal)
                    {
                        x[j + xShift] -= sumj;
                        xj = System.Math.Abs(x[j + xShift]);
                        bool skipDivision = false;
                        if (nounit)
                        {
                            tjjs = a[j + j * lda + aShift] * tscal;
                        }
                        else
                        {
                            tjjs = tscal;
                            skipDivision = tscal == 1.0;
                        }
                        if (!skipDivision)
                        {
                            tjj = System.Math.Abs(tjjs);
                            if (tjj > smlnum)
                            {
                                if (tjj < 1.0 && xj > tjj * bignum)
                                {
                                    rec = 1.0 / xj;
                                    _scaler.ScaleColumns(n, rec, ref x, xOffset, 1);
                                    scale = rec * scale;
                                    xmax *= rec;
                                }
                                x[j + xShift] /= tjjs;
                            }
                            else if (tjj > 0.0)
                            {
                                if (xj > tjj * bignum)
                                {
                                    rec = tjj * bignum / xj;
                                    _scaler.ScaleColumns(n, rec, ref x, xOffset, 1);
                                    scale = rec * scale;
                                    xmax *= rec;
                                }
                                x[j + xShift] /= tjjs;
                            }
                            else
                            {
                                for (i = 1; i <= n; i++)
                                {
                                    x[i + xShift] = 0.0;
                                }
                                x[j + xShift] = 1.0;
                                scale = 0.0;
                                xmax = 0.0;
                            }
                        }
                    }
                    else
                    {
                        // tjjs here is the value set in the guard above, because uscal differs
                        // from tscal only after that branch has assigned it.
                        x[j + xShift] = x[j + xShift] / tjjs - sumj;
                    }
                    // In this loop xmax only grows, because later dot products read every entry
                    // solved so far.
                    xmax = System.Math.Max(xmax, System.Math.Abs(x[j + xShift]));
                    j += jinc;
                }
            }
            // The guarded loops solve with the matrix multiplied by tscal, so the accumulated
            // scale is divided by tscal; for example, 0.5 with tscal 0.25 gives 2.
            scale = scale / tscal;
        }
        if (tscal != 1.0)
        {
            // Restores cnorm to the unscaled column sums, so the caller gets the same values it
            // would get without rescaling.
            _scaler.ScaleColumns(n, 1.0 / tscal, ref cnorm, cnormOffset, 1);
        }
    }
}

/// <summary>
/// An Entity2 subtype whose constructor sets a fixed label and whose ProcessChildren reads six
/// reference fields from its line.
/// </summary>
internal sealed class RecordParser : Entity2
{
    public RecordParser(int id, int parentId, int kind, int count, bool firstFlag, bool secondFlag, int level)
        : base(id, parentId, kind, count, firstFlag, secondFlag, level)
    {
        label = StringResources.GetString(923233050);
    }

    /// <summary>
    /// Expects at least nine fields after splitting, or indexing throws. Positions 3 to 8 hold
    /// optional references: empty or zero ones are skipped, and each other one is passed to
    /// MarkHalfway along with the children list.
    /// </summary>
    public override void ProcessChildren(string line, List<Entity2> children)
    {
        string[] fields = Entity2.SplitFields(line);
        StringCodec.ParseLengthPrefix(fields[1]);
        devDept.Geometry.Utility.DoubleParse(fields[2]);
        // Integer overflow inside this block throws instead of wrapping.
        checked
        {
            for (int index = 0; index < 6; index++)
            {
                string text = fields[index + 3];
                if (!string.IsNullOrEmpty(text))
                {
                    int reference = StringCodec.ParseLengthPrefix(text);
                    if (reference != 0)
                    {
                        MarkHalfway(reference, children);
                    }
                }
            }
        }
    }
}
