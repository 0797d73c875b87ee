/*
 * Implements three dense matrix kernels over 1-based, column-major views of flat double arrays,
 * plus an axis-bounded edge segment and two plain data holders. Each kernel turns its offset and
 * stride into a base index, so element (row, column) sits at row + column * stride + base. Each
 * kernel cuts its flag strings to their first character and compares them through StringMatcher
 * with resource strings. Builder forms a scaled matrix product into C, ColumnSolver fills a
 * triangular matrix T column by column from vectors in v and scalars in tau, and MatrixBalancer
 * permutes and rescales a square matrix in place. Bad arguments found by Builder and
 * MatrixBalancer go to ErrorLog, and the call returns before any matrix entry is written.
 */
using System.Collections.Generic;

/// <summary>
/// Holds the matcher that reads the transpose flags and the log that receives argument errors.
/// </summary>
internal sealed class Builder {
    private StringMatcher matcher;
    private ErrorLog errorLog;
    public Builder(StringMatcher matcher, ErrorLog errorLog) {
        this.matcher = matcher;
        this.errorLog = errorLog;
    }
    /// <summary>
    /// Creates its own StringMatcher and ErrorLog, so errors reported here land in a log that no
    /// other object holds.
    /// </summary>
    public Builder() {
        StringMatcher newMatcher = new StringMatcher();
        ErrorLog newErrorLog = new ErrorLog();
        matcher = newMatcher;
        errorLog = newErrorLog;
    }
    /// <summary>
    /// Computes C = alpha * op(A) * op(B) + beta * C. op(A) is A itself when transposeA matches the
    /// first resource string and A transposed otherwise, and the same holds for B. C is rowCount by
    /// columnCount, innerCount is the shared dimension, and only C is written.
    /// </summary>
    public void MultiplyMatrices(string transposeA, string transposeB, int rowCount, int columnCount, int innerCount, double alpha, double[] a, int offsetA, int strideA, double[] b, int offsetB, int strideB, double beta, ref double[] c, int offsetC, int strideC) {
        // With 1-based indices, (row, column) maps to offsetA + (row - 1) + (column - 1) *
        // strideA; for example, offsetA 0 and strideA 4 put (1, 1) at 1 + 4 - 5 = 0 and (2, 3) at
        // 2 + 12 - 5 = 9.
        int baseA = -1 - strideA + offsetA;
        int baseB = -1 - strideB + offsetB;
        int baseC = -1 - strideC + offsetC;
        // Only the first character counts; Substring throws on an empty string, so both flags must
        // be non-empty.
        transposeA = transposeA.Substring(0, 1);
        transposeB = transposeB.Substring(0, 1);
        bool plainA = matcher.IsSameInitial(transposeA, StringResources.GetString(923160896));
        bool plainB = matcher.IsSameInitial(transposeB, StringResources.GetString(923160896));
        // These are the stored leading dimensions that the stride checks must cover; a transposed
        // A is stored innerCount by rowCount.
        int rowsOfA = plainA ? rowCount : innerCount;
        int rowsOfB = plainB ? innerCount : columnCount;
        // The checks run in order and only the first failure is kept; a flag is accepted only if
        // it matches one of three resource strings.
        int info = 0;
        if (!plainA && !matcher.IsSameInitial(transposeA, StringResources.GetString(923160612)) && !matcher.IsSameInitial(transposeA, StringResources.GetString(923160620))) {
            info = 1;
        } else if (!plainB && !matcher.IsSameInitial(transposeB, StringResources.GetString(923160612)) && !matcher.IsSameInitial(transposeB, StringResources.GetString(923160620))) {
            info = 2;
        } else if (rowCount < 0) {
            info = 3;
        } else if (columnCount < 0) {
            info = 4;
        } else if (innerCount < 0) {
            info = 5;
        } else if (strideA < System.Math.Max(1, rowsOfA)) {
            info = 8;
        } else if (strideB < System.Math.Max(1, rowsOfB)) {
            info = 10;
        } else if (strideC < System.Math.Max(1, rowCount)) {
            info = 13;
        }
        if (info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923160187), info);
            return;
        }
        // Nothing changes when C is empty, or when the product term vanishes and beta is 1, so
        // neither A nor B is read.
        if (rowCount == 0 || columnCount == 0 || (alpha == 0d || innerCount == 0) && beta == 1d) {
            return;
        }
        if (alpha == 0d) {
            for (int column = 1; column <= columnCount; column++) {
                int start = column * strideC + baseC;
                for (int row = 1; row <= rowCount; row++) {
                    // A beta of zero writes an exact zero instead of multiplying, so a NaN or
                    // infinity already in C does not survive.
                    c[row + start] = beta == 0d ? 0d : c[row + start] * beta;
                }
            }
            return;
        }
        for (int column = 1; column <= columnCount; column++) {
            int startC = column * strideC + baseC;
            // For an untransposed A, each column of C is first scaled by beta and then receives
            // alpha * op(B)(inner, column) times column inner of A. A zero factor skips that whole
            // column of A.
            if (plainA) {
                if (beta == 0d) {
                    for (int row = 1; row <= rowCount; row++) {
                        c[row + startC] = 0d;
                    }
                } else if (beta != 1d) {
                    for (int row = 1; row <= rowCount; row++) {
                        c[row + startC] *= beta;
                    }
                }
                for (int inner = 1; inner <= innerCount; inner++) {
                    double factor = ElementOfB(b, plainB, inner, column, strideB, baseB);
                    if (factor != 0d) {
                        // Example: alpha 2 and op(B)(1, column) = 3 give temp 6, so every C(row,
                        // column) gains 6 * A(row, 1).
                        double temp = alpha * factor;
                        int startA = inner * strideA + baseA;
                        for (int row = 1; row <= rowCount; row++) {
                            c[row + startC] += temp * a[row + startA];
                        }
                    }
                }
            } else {
                // For a transposed A, C(row, column) is the dot product of stored column row of A
                // with column column of op(B). A beta of zero again overwrites instead of scaling,
                // so old C values are ignored.
                for (int row = 1; row <= rowCount; row++) {
                    double sum = 0d;
                    int startA = row * strideA + baseA;
                    for (int inner = 1; inner <= innerCount; inner++) {
                        sum += a[inner + startA] * ElementOfB(b, plainB, inner, column, strideB, baseB);
                    }
                    if (beta == 0d) {
                        c[row + startC] = alpha * sum;
                    } else {
                        c[row + startC] = alpha * sum + beta * c[row + startC];
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns op(B)(inner, column): B(inner, column) when plain, otherwise B(column, inner), using
    /// the same base-index layout.
    /// </summary>
    private static double ElementOfB(double[] b, bool plain, int inner, int column, int stride, int baseIndex) {
        return plain ? b[inner + column * stride + baseIndex] : b[column + inner * stride + baseIndex];
    }
}
/// <summary>
/// The base class holds the offset and axis, and Range limits which intersection values are
/// accepted.
/// </summary>
internal sealed class EdgeSegment : AxisIntersector {
    public devDept.Geometry.Interval Range;
    /// <summary>
    /// Reversed bounds are swapped, so Range.Low never exceeds Range.High.
    /// </summary>
    public EdgeSegment(double start, double end, double offset, AxisKind axis) : base(offset, axis) {
        if (start > end) {
            devDept.Geometry.Utility.Swap<double>(ref start, ref end);
        }
        Range = new devDept.Geometry.Interval(start, end);
    }
    /// <summary>
    /// For axis U the offset is the first point's Y and the range spans the two X values; for any
    /// other axis the offset is the first point's X and the range spans the Y values. For example,
    /// U with (1, 5) and (4, 5) gives offset 5 and range 1..4. The second point's other coordinate
    /// is never read.
    /// </summary>
    public EdgeSegment(devDept.Geometry.Point2D first, devDept.Geometry.Point2D second, AxisKind axis) : base(axis == AxisKind.U ? first.Y : first.X, axis) {
        double start = axis == AxisKind.U ? first.X : first.Y;
        double end = axis == AxisKind.U ? second.X : second.Y;
        if (start > end) {
            devDept.Geometry.Utility.Swap<double>(ref start, ref end);
        }
        Range = new devDept.Geometry.Interval(start, end);
    }
    /// <summary>
    /// The interval is stored as given, without reordering its ends.
    /// </summary>
    public EdgeSegment(devDept.Geometry.Interval range, double offset, AxisKind axis) : base(offset, axis) {
        Range = range;
    }
    public double GetLowerBound() {
        return Range.Low;
    }
    public double GetUpperBound() {
        return Range.High;
    }
    /// <summary>
    /// Succeeds only when the base intersection succeeds and its value lies within Range widened by
    /// tolerance on both sides; value is still set by the base call when the range test fails.
    /// </summary>
    public override bool TryIntersect(double x0, double y0, double x1, double y1, double tolerance, out double value) {
        return base.TryIntersect(x0, y0, x1, y1, tolerance, out value) && (value >= GetLowerBound() - tolerance && value <= GetUpperBound() + tolerance);
    }
}
internal sealed class ColumnSolver {
    private MatrixMultiplier multiplier;
    private TriangularSolver2 triangularSolver;
    private StringMatcher matcher;
    public ColumnSolver(MatrixMultiplier multiplier, TriangularSolver2 triangularSolver, StringMatcher matcher) {
        this.multiplier = multiplier;
        this.triangularSolver = triangularSolver;
        this.matcher = matcher;
    }
    /// <summary>
    /// The multiplier and the triangular solver share the one StringMatcher and ErrorLog created
    /// here.
    /// </summary>
    public ColumnSolver() {
        StringMatcher newMatcher = new StringMatcher();
        ErrorLog errorLog = new ErrorLog();
        MatrixMultiplier newMultiplier = new MatrixMultiplier(newMatcher, errorLog);
        TriangularSolver2 newSolver = new TriangularSolver2(newMatcher, errorLog);
        multiplier = newMultiplier;
        triangularSolver = newSolver;
        matcher = newMatcher;
    }
    /// <summary>
    /// direction picks a forward or backward pass, and storage picks whether vectors are read as
    /// columns or rows of v. order is the vector length and count is the size of T.
    /// </summary>
    public void SolveTriangular(string direction, string storage, int order, int count, ref double[] v, int offsetV, int strideV, double[] tau, int offsetTau, ref double[] t, int offsetT, int strideT) {
        int baseV = -1 - strideV + offsetV;
        int baseTau = -1 + offsetTau;
        int baseT = -1 - strideT + offsetT;
        direction = direction.Substring(0, 1);
        storage = storage.Substring(0, 1);
        // An order of zero returns with T untouched; count is not checked, and a count of zero
        // leaves both loops empty.
        if (order == 0) {
            return;
        }
        // Forward pass: column i uses columns 1..i-1, which are already finished, so i runs upward
        // and only rows 1..i of each column are written.
        if (matcher.IsSameInitial(direction, StringResources.GetString(923160757))) {
            for (int i = 1; i <= count; i++) {
                // A zero scalar makes column i of T zero from row 1 through the diagonal.
                if (tau[i + baseTau] == 0d) {
                    int start = i * strideT + baseT;
                    for (int row = 1; row <= i; row++) {
                        t[row + start] = 0d;
                    }
                } else {
                    // The pivot entry of v is set to 1 for the product and restored right after,
                    // so v ends unchanged but is modified during the call.
                    int pivot = i + i * strideV + baseV;
                    double saved = v[pivot];
                    v[pivot] = 1d;
                    if (matcher.IsSameInitial(storage, StringResources.GetString(923160612))) {
                        // Writes -tau(i) times the earlier vectors applied to vector i into rows
                        // 1..i-1 of column i of T. Passing 0 as beta overwrites old T contents.
                        // The column-wise form spans rows i..order of v and the row-wise form
                        // spans columns i..order.
                        multiplier.Multiply(StringResources.GetString(923160564), order - i + 1, i - 1, -tau[i + baseTau], v, i + strideV + baseV, strideV, v, pivot, 1, 0d, ref t, 1 + i * strideT + baseT, 1);
                    } else {
                        multiplier.Multiply(StringResources.GetString(923160699), i - 1, order - i + 1, -tau[i + baseTau], v, 1 + i * strideV + baseV, strideV, v, pivot, strideV, 0d, ref t, 1 + i * strideT + baseT, 1);
                    }
                    v[pivot] = saved;
                    // Combines that partial column in place with the leading (i-1) by (i-1) block
                    // of T, already built; the result stays in rows 1..i-1 of column i.
                    triangularSolver.SolveTriangular(StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160579), i - 1, t, offsetT, strideT, ref t, 1 + i * strideT + baseT, 1);
                    t[i + i * strideT + baseT] = tau[i + baseTau];
                }
            }
            return;
        }
        // Backward pass: i runs downward because column i depends on the trailing block
        // i+1..count, and only rows i..count of each column are written.
        for (int i = count; i >= 1; i--) {
            if (tau[i + baseTau] == 0d) {
                int start = i * strideT + baseT;
                for (int row = i; row <= count; row++) {
                    t[row + start] = 0d;
                }
            } else {
                // The last column has no trailing block, so only its diagonal is set.
                if (i < count) {
                    if (matcher.IsSameInitial(storage, StringResources.GetString(923160612))) {
                        // Vector i ends at row order - count + i, which is treated as 1 during the
                        // product; for example, order 5, count 2 and i 1 put the pivot at row 4.
                        int pivot = order - count + i + i * strideV + baseV;
                        double saved = v[pivot];
                        v[pivot] = 1d;
                        multiplier.Multiply(StringResources.GetString(923160564), order - count + i, count - i, -tau[i + baseTau], v, 1 + (i + 1) * strideV + baseV, strideV, v, 1 + i * strideV + baseV, 1, 0d, ref t, i + 1 + i * strideT + baseT, 1);
                        v[pivot] = saved;
                    } else {
                        int pivot = i + (order - count + i) * strideV + baseV;
                        double saved = v[pivot];
                        v[pivot] = 1d;
                        multiplier.Multiply(StringResources.GetString(923160699), count - i, order - count + i, -tau[i + baseTau], v, i + 1 + strideV + baseV, strideV, v, i + strideV + baseV, strideV, 0d, ref t, i + 1 + i * strideT + baseT, 1);
                        v[pivot] = saved;
                    }
                    // Combines rows i+1..count of column i with the trailing block of T that
                    // starts at (i+1, i+1).
                    triangularSolver.SolveTriangular(StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160579), count - i, t, i + 1 + (i + 1) * strideT + baseT, strideT, ref t, i + 1 + i * strideT + baseT, 1);
                }
                t[i + i * strideT + baseT] = tau[i + baseTau];
            }
        }
    }
}
/// <summary>
/// Moves isolated rows and columns to the ends of the matrix by permutation, then rescales the
/// remaining block by powers of two to bring row and column norms closer. scale holds permutation
/// indices outside low..high and scaling factors inside it.
/// </summary>
internal sealed class MatrixBalancer {
    private StringMatcher matcher;
    private PivotFinder pivotFinder;
    private AdapterFactory adapter;
    private MatrixColumnScaler scaler;
    private VectorSwapper swapper;
    private ErrorLog errorLog;
    public MatrixBalancer(StringMatcher matcher, PivotFinder pivotFinder, AdapterFactory adapter, MatrixColumnScaler scaler, VectorSwapper swapper, ErrorLog errorLog) {
        this.matcher = matcher;
        this.pivotFinder = pivotFinder;
        this.adapter = adapter;
        this.scaler = scaler;
        this.swapper = swapper;
        this.errorLog = errorLog;
    }
    /// <summary>
    /// Builds the parameter source used by Scale: one Context shared by the machine parameters,
    /// array reader, level estimator and pipeline, which AdapterFactory wraps with the same
    /// matcher.
    /// </summary>
    public MatrixBalancer() {
        StringMatcher newMatcher = new StringMatcher();
        PivotFinder newPivotFinder = new PivotFinder();
        Context context = new Context();
        MatrixColumnScaler newScaler = new MatrixColumnScaler();
        VectorSwapper newSwapper = new VectorSwapper();
        ErrorLog newErrorLog = new ErrorLog();
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        AdapterFactory newAdapter = new AdapterFactory(newMatcher, pipeline);
        matcher = newMatcher;
        pivotFinder = newPivotFinder;
        adapter = newAdapter;
        scaler = newScaler;
        swapper = newSwapper;
        errorLog = newErrorLog;
    }
    /// <summary>
    /// Matching job against four resource strings: the first skips both steps, the second skips
    /// scaling, the third skips permutation, and the fourth does both. low and high return the
    /// block left for scaling, and info returns a negative code for a bad argument.
    /// </summary>
    public void BalanceMatrix(string job, int order, ref double[] a, int offsetA, int strideA, ref int low, ref int high, ref double[] scale, int offsetScale, ref int info) {
        int baseA = -1 - strideA + offsetA;
        int baseScale = -1 + offsetScale;
        job = job.Substring(0, 1);
        info = 0;
        if (!matcher.IsSameInitial(job, StringResources.GetString(923160896)) && !matcher.IsSameInitial(job, StringResources.GetString(923160888)) && !matcher.IsSameInitial(job, StringResources.GetString(923160720)) && !matcher.IsSameInitial(job, StringResources.GetString(923160805))) {
            info = -1;
        } else if (order < 0) {
            info = -2;
        } else if (strideA < System.Math.Max(1, order)) {
            info = -4;
        }
        // ErrorLog receives the code as a positive number, and low, high and scale are left
        // unchanged.
        if (info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923160535), -info);
            return;
        }
        // With order zero these defaults return low 1 and high 0, an empty block.
        int lo = 1;
        int hi = order;
        if (order != 0) {
            if (matcher.IsSameInitial(job, StringResources.GetString(923160896))) {
                for (int i = 1; i <= order; i++) {
                    scale[i + baseScale] = 1d;
                }
            } else {
                // finished is true only when permutation isolates everything down to one row,
                // which leaves nothing to scale.
                bool finished = false;
                if (!matcher.IsSameInitial(job, StringResources.GetString(923160720))) {
                    finished = Permute(order, ref a, strideA, baseA, scale, baseScale, ref lo, ref hi);
                }
                // Factors inside lo..hi start at 1 so that Scale can multiply them; entries
                // outside already hold indices written by Exchange.
                if (!finished) {
                    for (int i = lo; i <= hi; i++) {
                        scale[i + baseScale] = 1d;
                    }
                    if (!matcher.IsSameInitial(job, StringResources.GetString(923160888))) {
                        Scale(order, ref a, strideA, baseA, scale, baseScale, lo, hi);
                    }
                }
            }
        }
        low = lo;
        high = hi;
    }
    /// <summary>
    /// Returns true if the active block shrinks to a single row; otherwise it narrows lo and hi in
    /// place. Each search restarts after an exchange, because a swap can create new isolated rows
    /// or columns.
    /// </summary>
    private bool Permute(int order, ref double[] a, int strideA, int baseA, double[] scale, int baseScale, ref int lo, ref int hi) {
        bool found = true;
        while (found) {
            found = false;
            // A row whose entries in columns 1..hi are zero apart from the diagonal moves to
            // position hi, and hi drops by one. For example, if row 3 of a 3 by 3 matrix has zeros
            // in columns 1 and 2, it stays in place and hi becomes 2.
            for (int row = hi; row >= 1; row--) {
                bool isolated = true;
                for (int column = 1; column <= hi; column++) {
                    if (column != row && a[row + column * strideA + baseA] != 0d) {
                        isolated = false;
                        break;
                    }
                }
                if (isolated) {
                    Exchange(ref a, strideA, baseA, scale, baseScale, order, lo, hi, row, hi);
                    // Stops before hi would reach zero; the caller then skips scaling.
                    if (hi == 1) {
                        return true;
                    }
                    hi--;
                    found = true;
                    break;
                }
            }
        }
        found = true;
        // Same search for columns with zero off-diagonal entries in rows lo..hi; each one moves to
        // position lo and lo grows. This pass never ends the call early.
        while (found) {
            found = false;
            for (int column = lo; column <= hi; column++) {
                bool isolated = true;
                for (int row = lo; row <= hi; row++) {
                    if (row != column && a[row + column * strideA + baseA] != 0d) {
                        isolated = false;
                        break;
                    }
                }
                if (isolated) {
                    Exchange(ref a, strideA, baseA, scale, baseScale, order, lo, hi, column, lo);
                    lo++;
                    found = true;
                    break;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Swaps columns source and target over rows 1..hi, then rows source and target over columns
    /// lo..order, so the same permutation acts on both sides.
    /// </summary>
    private void Exchange(ref double[] a, int strideA, int baseA, double[] scale, int baseScale, int order, int lo, int hi, int source, int target) {
        // The index is stored as a double even when source equals target.
        scale[target + baseScale] = source;
        if (source != target) {
            swapper.SwapVectors(hi, ref a, 1 + source * strideA + baseA, 1, ref a, 1 + target * strideA + baseA, 1);
            swapper.SwapVectors(order - lo + 1, ref a, source + lo * strideA + baseA, strideA, ref a, target + lo * strideA + baseA, strideA);
        }
    }
    /// <summary>
    /// Repeats sweeps over lo..hi until a sweep changes no factor. Every factor is a power of two,
    /// so entries change only their binary exponent and gain no rounding error.
    /// </summary>
    private void Scale(int order, ref double[] a, int strideA, int baseA, double[] scale, int baseScale, int lo, int hi) {
        // smallest is the ratio of two adapter parameters and largest is its reciprocal; the
        // scaled bounds lie a factor of two inside them and stop the growth loops.
        double smallest = adapter.GetParameter(StringResources.GetString(923160720)) / adapter.GetParameter(StringResources.GetString(923160888));
        double largest = 1d / smallest;
        double smallestScaled = smallest * 2d;
        double largestScaled = 1d / smallestScaled;
        bool changed;
        do {
            changed = false;
            for (int i = lo; i <= hi; i++) {
                // Both norms sum absolute off-diagonal entries of column i and row i inside lo..hi
                // only.
                double columnNorm = 0d;
                double rowNorm = 0d;
                for (int j = lo; j <= hi; j++) {
                    if (j != i) {
                        columnNorm += System.Math.Abs(a[j + i * strideA + baseA]);
                        rowNorm += System.Math.Abs(a[i + j * strideA + baseA]);
                    }
                }
                // The returned index is 1-based within the searched run; the column run starts at
                // row 1 and the row run at column lo, so lo - 1 is added back for the row.
                int columnMaxIndex = pivotFinder.FindPivotIndex(hi, a, 1 + i * strideA + baseA, 1);
                double columnMax = System.Math.Abs(a[columnMaxIndex + i * strideA + baseA]);
                int rowMaxIndex = pivotFinder.FindPivotIndex(order - lo + 1, a, i + lo * strideA + baseA, strideA);
                double rowMax = System.Math.Abs(a[i + (rowMaxIndex + lo - 1) * strideA + baseA]);
                // A zero off-diagonal row or column norm leaves i unscaled.
                if (columnNorm == 0d || rowNorm == 0d) {
                    continue;
                }
                double g = rowNorm / 2d;
                double f = 1d;
                double total = columnNorm + rowNorm;
                // Doubles f while the column norm stays below half the row norm. Example:
                // columnNorm 1 and rowNorm 8 take one step to f 2, columnNorm 2, rowNorm 4 and g
                // 2, and 2 >= 2 ends the loop.
                while (!(columnNorm >= g || System.Math.Max(f, System.Math.Max(columnNorm, columnMax)) >= largestScaled || System.Math.Min(rowNorm, System.Math.Min(g, rowMax)) <= smallestScaled)) {
                    f *= 2d;
                    columnNorm *= 2d;
                    columnMax *= 2d;
                    rowNorm /= 2d;
                    g /= 2d;
                    rowMax /= 2d;
                }
                g = columnNorm / 2d;
                // Halves f while half the column norm still reaches the row norm; in the example g
                // is 1, and 1 < 4 ends it at once.
                while (!(g < rowNorm || System.Math.Max(rowNorm, rowMax) >= largestScaled || System.Math.Min(f, System.Math.Min(columnNorm, System.Math.Min(g, columnMax))) <= smallestScaled)) {
                    f /= 2d;
                    columnNorm /= 2d;
                    g /= 2d;
                    columnMax /= 2d;
                    rowNorm *= 2d;
                    rowMax *= 2d;
                }
                // Scaling applies only if the combined norm drops by more than 5 percent; the
                // example goes from 9 to 6, below 8.55, so it proceeds.
                if (columnNorm + rowNorm >= 0.95 * total) {
                    continue;
                }
                // Skips i if the accumulated factor would fall to smallest or below, or rise to
                // largest or above.
                if (f < 1d && scale[i + baseScale] < 1d && f * scale[i + baseScale] <= smallest) {
                    continue;
                }
                if (f > 1d && scale[i + baseScale] > 1d && scale[i + baseScale] >= largest / f) {
                    continue;
                }
                // Row i is divided by f across columns lo..order, and column i is multiplied by f
                // across rows 1..hi; in the example the row entries halve and the column entries
                // double.
                g = 1d / f;
                scale[i + baseScale] *= f;
                changed = true;
                scaler.ScaleColumns(order - lo + 1, g, ref a, i + lo * strideA + baseA, strideA);
                scaler.ScaleColumns(hi, f, ref a, 1 + i * strideA + baseA, 1);
            }
        } while (changed);
    }
}
/// <summary>
/// Holds two unsigned counters and an extra integer, all left at zero by the constructor.
/// </summary>
internal sealed class CountPair {
    public uint firstCount;
    public uint secondCount;
    public int extra;
    public CountPair() {
    }
}
/// <summary>
/// key is reached only through GetKey and SetKey from ICurveKeyAccessor; the other fields are
/// public and start at their default values.
/// </summary>
internal sealed class TokenSpec : ICurveKeyAccessor {
    private ChannelData key;
    public string label;
    public char separator;
    public Vector33 primary;
    public Vector33 secondary;
    public char terminator;
    public TokenSpec() {
    }
    public ChannelData GetKey() {
        return key;
    }
    public void SetKey(ChannelData value) {
        key = value;
    }
}
