/*
 * Merges the two parts of values split at cut, deflating entries whose z component or value gap is
 * negligible, and records the Givens rotations used to remove close pairs. Inputs are checked, z
 * and rho are rescaled, and the parts are merged through order and index. One pass over the merged
 * entries then splits them into count kept entries, filled from the front of deflated, and
 * deflated ones, filled from its back. Mode 0 updates only values, lambda and permutation. Mode 1
 * also rotates and permutes the columns of vectors, staging them in vectors2. weights and lambda
 * serve first as merge scratch and later as outputs.
 */
#pragma warning disable

internal sealed class GivensSolver {
    private PivotFinder pivotFinder;
    private AdapterFactory adapterFactory;
    private MagnitudeCalculator magnitudeCalculator;
    private WorkspaceBuffer workspaceBuffer;
    private LayoutConverter layoutConverter;
    private ResultWriter resultWriter;
    private BoundsChecker boundsChecker;
    private MatrixColumnScaler columnScaler;
    private ErrorLog errorLog;

    public GivensSolver (
        PivotFinder pivotFinder,
        AdapterFactory adapterFactory,
        MagnitudeCalculator magnitudeCalculator,
        WorkspaceBuffer workspaceBuffer,
        LayoutConverter layoutConverter,
        ResultWriter resultWriter,
        BoundsChecker boundsChecker,
        MatrixColumnScaler columnScaler,
        ErrorLog errorLog) {
        this.pivotFinder = pivotFinder;
        this.adapterFactory = adapterFactory;
        this.magnitudeCalculator = magnitudeCalculator;
        this.workspaceBuffer = workspaceBuffer;
        this.layoutConverter = layoutConverter;
        this.resultWriter = resultWriter;
        this.boundsChecker = boundsChecker;
        this.columnScaler = columnScaler;
        this.errorLog = errorLog;
    }

    public GivensSolver () {
        PivotFinder finder = new PivotFinder ();
        StringMatcher matcher = new StringMatcher ();
        Context context = new Context ();
        MagnitudeCalculator magnitude = new MagnitudeCalculator ();
        WorkspaceBuffer buffer = new WorkspaceBuffer ();
        ResultWriter writer = new ResultWriter ();
        BoundsChecker checker = new BoundsChecker ();
        MatrixColumnScaler scaler = new MatrixColumnScaler ();
        ErrorLog log = new ErrorLog ();
        MachineParameters parameters = new MachineParameters (context);
        ArrayReader reader = new ArrayReader (context);
        LevelEstimator estimator = new LevelEstimator (context);
        Pipeline pipeline = new Pipeline (context, parameters, reader, estimator);
        AdapterFactory factory = new AdapterFactory (matcher, pipeline);
        LayoutConverter converter = new LayoutConverter (matcher);
        pivotFinder = finder;
        adapterFactory = factory;
        magnitudeCalculator = magnitude;
        workspaceBuffer = buffer;
        layoutConverter = converter;
        resultWriter = writer;
        boundsChecker = checker;
        columnScaler = scaler;
        errorLog = log;
    }

    /// <summary>
    /// Requires mode 0 or 1 (-1), size &gt;= 0 (-3), rows &gt;= size in mode 1 (-4), vectorsStride
    /// and vectors2Stride &gt;= max(1, size) (-7, -14), and 1 &lt;= cut &lt;= size when size &gt; 0
    /// (-10). On exit lambda[1..count] and weights[1..count] hold the kept values and z entries,
    /// values[count+1..size] holds the deflated values, and rotationCount pairs sit in
    /// rotationColumns and rotations.
    /// </summary>
    public void ApplyRotations (int mode, ref int count, int size, int rows, ref double[] values, int valuesOffset, ref double[] vectors, int vectorsOffset, int vectorsStride, ref int[] order, int orderOffset, ref double rho, int cut, ref double[] z, int zOffset, ref double[] lambda, int lambdaOffset, ref double[] vectors2, int vectors2Offset, int vectors2Stride, ref double[] weights, int weightsOffset, ref int[] permutation, int permutationOffset, ref int rotationCount, ref int[] rotationColumns, int rotationColumnsOffset, ref double[] rotations, int rotationsOffset, ref int[] deflated, int deflatedOffset, ref int[] index, int indexOffset, ref int info) {
        int i;
        int j;
        int last = 0;
        int deflatedCount;
        int position;
        double c;
        double s;
        double t;
        double tau;
        int valuesBase = -1 + valuesOffset;
        int vectorsBase = -1 - vectorsStride + vectorsOffset;
        int orderBase = -1 + orderOffset;
        int zBase = -1 + zOffset;
        int lambdaBase = -1 + lambdaOffset;
        int vectors2Base = -1 - vectors2Stride + vectors2Offset;
        int weightsBase = -1 + weightsOffset;
        int permutationBase = -1 + permutationOffset;
        // Rotations are stored two entries each. Entry r of rotation k is at r + 2k + base =
        // offset + (r-1) + 2(k-1), so rotation 1 uses offset and offset + 1.
        int rotationColumnsBase = -3 + rotationColumnsOffset;
        int rotationsBase = -3 + rotationsOffset;
        int deflatedBase = -1 + deflatedOffset;
        int indexBase = -1 + indexOffset;
        info = 0;
        if (mode < 0 || mode > 1) {
            info = -1;
        } else if (size < 0) {
            info = -3;
        } else if (mode == 1 && rows < size) {
            info = -4;
        } else if (vectorsStride < System.Math.Max (1, size)) {
            info = -7;
        } else if (cut < System.Math.Min (1, size) || cut > size) {
            info = -10;
        } else if (vectors2Stride < System.Math.Max (1, size)) {
            info = -14;
        }
        if (info != 0) {
            errorLog.ReportIllegalValue (StringResources.Resolve (923159650), -info);
            return;
        }
        if (size == 0) {
            return;
        }
        int first = cut;
        int second = size - first;
        int secondStart = first + 1;
        // Flips the sign of the z entries after cut when rho is negative, before rho is replaced
        // by its absolute value below.
        if (rho < 0d) {
            columnScaler.ScaleColumns (second, -1d, ref z, secondStart + zBase, 1);
        }
        // Doubling rho while scaling z by 1/sqrt(2) keeps each product rho*z_i*z_j, since
        // 2*|rho|*(z_i/sqrt2)*(z_j/sqrt2) = |rho|*z_i*z_j.
        double scale = 1d / System.Math.Sqrt (2d);
        // index starts as the identity before MergeSorted fills it.
        for (j = 1; j <= size; j++) {
            index[j + indexBase] = j;
        }
        columnScaler.ScaleColumns (size, scale, ref z, zOffset, 1);
        rho = System.Math.Abs (2d * rho);
        // Shifts the order entries after cut by cut so they address the whole values array; with
        // cut 3, order[5] = 2 becomes 5. This changes the caller's order array.
        for (i = cut + 1; i <= size; i++) {
            order[i + orderBase] += cut;
        }
        // Gathers each part into lambda and weights in the sequence given by order.
        for (i = 1; i <= size; i++) {
            lambda[i + lambdaBase] = values[order[i + orderBase] + valuesBase];
            weights[i + weightsBase] = z[order[i + orderBase] + zBase];
        }
        // index, filled here, drives the next loop, which reorders lambda into values and weights
        // into z.
        resultWriter.MergeSorted (first, second, lambda, lambdaOffset, 1, 1, ref index, indexOffset);
        for (i = 1; i <= size; i++) {
            values[i + valuesBase] = lambda[index[i + indexBase] + lambdaBase];
            z[i + zBase] = weights[index[i + indexBase] + weightsBase];
        }
        // tolerance = 8 * eps * |values[valueMax]|. For example, eps 1e-16 with that value 5 gives
        // 4e-15.
        int zMax = pivotFinder.FindPivotIndex (size, z, zOffset, 1);
        int valueMax = pivotFinder.FindPivotIndex (size, values, valuesOffset, 1);
        double eps = adapterFactory.GetParameter (StringResources.Resolve (923160827));
        double tolerance = 8d * eps * System.Math.Abs (values[valueMax + valuesBase]);
        // If even the z entry at zMax, scaled by rho, is within tolerance, every entry is deflated
        // and count is 0. permutation maps each merged position back to its original column
        // through order[index[j]], and values stay in merged order. Mode 1 also reorders the
        // columns of vectors through vectors2.
        if (rho * System.Math.Abs (z[zMax + zBase]) <= tolerance) {
            count = 0;
            if (mode == 0) {
                for (j = 1; j <= size; j++) {
                    permutation[j + permutationBase] = order[index[j + indexBase] + orderBase];
                }
                return;
            }
            for (j = 1; j <= size; j++) {
                permutation[j + permutationBase] = order[index[j + indexBase] + orderBase];
                workspaceBuffer.CopyVector (rows, vectors, 1 + permutation[j + permutationBase] * vectorsStride + vectorsBase, 1, ref vectors2, 1 + j * vectors2Stride + vectors2Base, 1);
            }
            layoutConverter.Copy (StringResources.Resolve (923160851), rows, size, vectors2, 1 + vectors2Stride + vectors2Base, vectors2Stride, ref vectors, 1 + vectorsStride + vectorsBase, vectorsStride);
            return;
        }
        count = 0;
        rotationCount = 0;
        // deflatedCount starts past the end. Deflated entries go to size, size-1, and so on, while
        // kept entries go to 1, 2, and so on, so together the two regions fill 1..size.
        deflatedCount = size + 1;
        bool allDeflated = false;
        // Deflates leading entries with small z until the first kept one, which becomes last. The
        // break leaves j == last, so the next loop resumes after it.
        for (j = 1; j <= size; j++) {
            if (rho * System.Math.Abs (z[j + zBase]) <= tolerance) {
                deflatedCount--;
                deflated[deflatedCount + deflatedBase] = j;
                if (j == size) {
                    allDeflated = true;
                }
            } else {
                last = j;
                break;
            }
        }
        if (!allDeflated) {
            // Each later entry is either deflated for a small z or paired with the pending entry
            // last.
            while (true) {
                j++;
                if (j > size) {
                    break;
                }
                if (rho * System.Math.Abs (z[j + zBase]) <= tolerance) {
                    deflatedCount--;
                    deflated[deflatedCount + deflatedBase] = j;
                } else {
                    // Sets tau = hypot(z[j], z[last]), c = z[j]/tau and s = -z[last]/tau, with t
                    // the value gap. For z[last] = 3 and z[j] = 4 this gives tau 5, c 0.8 and s
                    // -0.6. If |t*c*s| is within tolerance, the two values are close enough to
                    // rotate z[last] to zero.
                    s = z[last + zBase];
                    c = z[j + zBase];
                    tau = magnitudeCalculator.Hypot (c, s);
                    t = values[j + valuesBase] - values[last + valuesBase];
                    c /= tau;
                    s = -s / tau;
                    if (System.Math.Abs (t * c * s) <= tolerance) {
                        // z[j] takes the whole magnitude and last is deflated. The rotation is
                        // recorded against the original column numbers order[index[..]], and in
                        // mode 1 the same c and s are applied to those two columns of vectors.
                        z[j + zBase] = tau;
                        z[last + zBase] = 0d;
                        rotationCount = rotationCount + 1;
                        rotationColumns[1 + rotationCount * 2 + rotationColumnsBase] = order[index[last + indexBase] + orderBase];
                        rotationColumns[2 + rotationCount * 2 + rotationColumnsBase] = order[index[j + indexBase] + orderBase];
                        rotations[1 + rotationCount * 2 + rotationsBase] = c;
                        rotations[2 + rotationCount * 2 + rotationsBase] = s;
                        if (mode == 1) {
                            boundsChecker.ApplyRotation (rows, ref vectors, 1 + order[index[last + indexBase] + orderBase] * vectorsStride + vectorsBase, 1, ref vectors, 1 + order[index[j + indexBase] + orderBase] * vectorsStride + vectorsBase, 1, c, s);
                        }
                        // New last = d_last*c² + d_j*s² and new j = d_last*s² + d_j*c². t holds
                        // the new last value so that both formulas use the old values.
                        t = values[last + valuesBase] * c * c + values[j + valuesBase] * s * s;
                        values[j + valuesBase] = values[last + valuesBase] * s * s + values[j + valuesBase] * c * c;
                        values[last + valuesBase] = t;
                        // Moves last rightward past every tail entry with a larger value. This
                        // keeps the deflated tail ordered by non-increasing value if it already
                        // was.
                        deflatedCount--;
                        i = 1;
                        while (deflatedCount + i <= size && values[last + valuesBase] < values[deflated[deflatedCount + i + deflatedBase] + valuesBase]) {
                            deflated[deflatedCount + i - 1 + deflatedBase] = deflated[deflatedCount + i + deflatedBase];
                            deflated[deflatedCount + i + deflatedBase] = last;
                            i++;
                        }
                        deflated[deflatedCount + i - 1 + deflatedBase] = last;
                        // j becomes the pending entry and may itself be rotated against the next
                        // kept entry.
                        last = j;
                    } else {
                        // The gap is too large, so last is kept: it is appended at position count
                        // of deflated, lambda and weights.
                        count = count + 1;
                        weights[count + weightsBase] = z[last + zBase];
                        lambda[count + lambdaBase] = values[last + valuesBase];
                        deflated[count + deflatedBase] = last;
                        last = j;
                    }
                }
            }
            // The final pending entry is always kept.
            count = count + 1;
            weights[count + weightsBase] = z[last + zBase];
            lambda[count + lambdaBase] = values[last + valuesBase];
            deflated[count + deflatedBase] = last;
        }
        // Applies deflated as a permutation. lambda[j] gets the value at position deflated[j], and
        // permutation maps to the original column. Mode 1 gathers the vectors columns into
        // vectors2 in the same sequence.
        if (mode == 0) {
            for (j = 1; j <= size; j++) {
                position = deflated[j + deflatedBase];
                lambda[j + lambdaBase] = values[position + valuesBase];
                permutation[j + permutationBase] = order[index[position + indexBase] + orderBase];
            }
        } else {
            for (j = 1; j <= size; j++) {
                position = deflated[j + deflatedBase];
                lambda[j + lambdaBase] = values[position + valuesBase];
                permutation[j + permutationBase] = order[index[position + indexBase] + orderBase];
                workspaceBuffer.CopyVector (rows, vectors, 1 + permutation[j + permutationBase] * vectorsStride + vectorsBase, 1, ref vectors2, 1 + j * vectors2Stride + vectors2Base, 1);
            }
        }
        // Copies the deflated part back: values[count+1..size] from lambda and, in mode 1, columns
        // count+1..size of vectors from vectors2. The kept columns stay only in vectors2 columns
        // 1..count.
        if (count < size) {
            if (mode == 0) {
                workspaceBuffer.CopyVector (size - count, lambda, count + 1 + lambdaBase, 1, ref values, count + 1 + valuesBase, 1);
                return;
            }
            workspaceBuffer.CopyVector (size - count, lambda, count + 1 + lambdaBase, 1, ref values, count + 1 + valuesBase, 1);
            layoutConverter.Copy (StringResources.Resolve (923160851), rows, size - count, vectors2, 1 + (count + 1) * vectors2Stride + vectors2Base, vectors2Stride, ref vectors, 1 + (count + 1) * vectorsStride + vectorsBase, vectorsStride);
        }
    }
}
