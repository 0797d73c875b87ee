/*
 * Computes a Householder QR factorization with column pivoting of a column-major matrix, addressed
 * with 1-based indices through offset bases. Factorize first moves the columns flagged in pivots
 * to the front and factors them with the decomposition driver and the balancer. It then pivots the
 * remaining columns one step at a time by the running norms held in work, generating each
 * reflector through the dispatcher and applying it with the updater. The parameterless constructor
 * wires a default set of collaborators that share one StringMatcher and one ErrorLog.
 */
using System;

internal sealed class PathPlanner
{
    private DecompositionDriver decomposition;
    private MatrixUpdater updater;
    private Dispatcher2 dispatcher;
    private Balancer balancer;
    private VectorSwapper swapper;
    private ErrorLog errorLog;
    private PivotFinder pivotFinder;
    private AdapterFactory adapterFactory;
    private VectorMath4 vectorMath;

    public PathPlanner(DecompositionDriver decomposition, MatrixUpdater updater, Dispatcher2 dispatcher, Balancer balancer, VectorSwapper swapper, ErrorLog errorLog, PivotFinder pivotFinder, AdapterFactory adapterFactory, VectorMath4 vectorMath)
    {
        this.decomposition = decomposition;
        this.updater = updater;
        this.dispatcher = dispatcher;
        this.balancer = balancer;
        this.swapper = swapper;
        this.errorLog = errorLog;
        this.pivotFinder = pivotFinder;
        this.adapterFactory = adapterFactory;
        this.vectorMath = vectorMath;
    }

    /// <summary>
    /// Builds the collaborators in dependency order, because each constructor takes ones created
    /// before it.
    /// </summary>
    public PathPlanner()
    {
        ErrorLog errorLog;
        StringMatcher matcher = new StringMatcher();
        errorLog = new ErrorLog();
        Context context = new Context();
        MatrixUpdater updater = new MatrixUpdater(new MatrixMultiplier(matcher, errorLog), new BandMatrixMultiplier(errorLog), matcher);
        VectorMath4 vectorMath = new VectorMath4();
        AdapterFactory adapterFactory = new AdapterFactory(matcher, new Pipeline(context, new MachineParameters(context), new ArrayReader(context), new LevelEstimator(context)));
        Dispatcher2 dispatcher = new Dispatcher2(adapterFactory, new MagnitudeCalculator(), vectorMath, new MatrixColumnScaler());
        DecompositionDriver decomposition = new DecompositionDriver(updater, dispatcher, errorLog);
        Balancer balancer = new Balancer(matcher, updater, errorLog);
        this.decomposition = decomposition;
        this.updater = updater;
        this.dispatcher = dispatcher;
        this.balancer = balancer;
        this.swapper = new VectorSwapper();
        this.errorLog = errorLog;
        this.pivotFinder = new PivotFinder();
        this.adapterFactory = adapterFactory;
        this.vectorMath = vectorMath;
    }

    /// <summary>
    /// On return, pivots holds the original column index for each output position, tau holds the
    /// reflector scalars, and info is 0 or minus the position of the bad argument. work needs two
    /// blocks of columns entries for norms, followed by scratch space for the updater.
    /// </summary>
    public void Factorize(int rows, int columns, ref double[] matrix, int matrixOffset, int leadingDimension, ref int[] pivots, int pivotOffset, ref double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
    {
        // The bases turn 1-based (i, j) into a flat index, i + j*leadingDimension + matrixBase.
        // E.g. with offset 0 and leadingDimension 5, (1,1) is index 0 and (2,3) is index 11.
        int matrixBase = -1 - leadingDimension + matrixOffset;
        int pivotBase = -1 + pivotOffset;
        int tauBase = -1 + tauOffset;
        int workBase = -1 + workOffset;
        info = 0;
        // Checks run in order, so only the first failing argument's code is kept; leadingDimension
        // must be at least 1 even when rows is 0.
        if (rows < 0)
        {
            info = -1;
        }
        else if (columns < 0)
        {
            info = -2;
        }
        else if (leadingDimension < Math.Max(1, rows))
        {
            info = -4;
        }
        if (info != 0)
        {
            // Reports the positive position and returns without touching any array.
            this.errorLog.ReportIllegalValue(StringResources.GetString(923160148), -info);
        }
        else
        {
            int minDimension = Math.Min(rows, columns);
            // Threshold for the norm-update test below: the square root of a parameter read
            // through the adapter factory.
            double threshold = Math.Sqrt(this.adapterFactory.GetParameter(StringResources.GetString(923160827)));
            // Counts one past the number of flagged columns seen so far.
            int fixedCount = 1;
            // Non-zero pivot entries mark columns to move to the front in order. E.g. entries
            // 0,1,0 swap column 2 with column 1, leaving pivots 2,1,3 and one fixed column.
            for (int column = 1; column <= columns; column++)
            {
                if (pivots[column + pivotBase] != 0)
                {
                    if (column != fixedCount)
                    {
                        this.swapper.SwapVectors(rows, ref matrix, 1 + column * leadingDimension + matrixBase, 1, ref matrix, 1 + fixedCount * leadingDimension + matrixBase, 1);
                        pivots[column + pivotBase] = pivots[fixedCount + pivotBase];
                        pivots[fixedCount + pivotBase] = column;
                    }
                    else
                    {
                        pivots[column + pivotBase] = column;
                    }
                    fixedCount++;
                }
                else
                {
                    pivots[column + pivotBase] = column;
                }
            }
            // Now holds the number of fixed columns.
            fixedCount--;
            if (fixedCount > 0)
            {
                // Fixed columns are factored first, capped at rows; the same reflectors are then
                // applied to every column after them.
                int factored = Math.Min(fixedCount, rows);
                this.decomposition.FactorizeBand(rows, factored, ref matrix, matrixOffset, leadingDimension, ref tau, tauOffset, ref work, workOffset, ref info);
                if (factored < columns)
                {
                    this.balancer.ApplyHouseholder(StringResources.GetString(923160654), StringResources.GetString(923160564), rows, columns - factored, factored, ref matrix, matrixOffset, leadingDimension, tau, tauOffset, ref matrix, 1 + (factored + 1) * leadingDimension + matrixBase, leadingDimension, ref work, workOffset, ref info);
                }
            }
            // Free columns are pivoted only while steps remain below min(rows, columns).
            if (fixedCount < minDimension)
            {
                // Norms of the free columns below the fixed rows; the copy at columns + column
                // keeps the last fully computed value for the update test.
                for (int column = fixedCount + 1; column <= columns; column++)
                {
                    work[column + workBase] = this.vectorMath.ComputeNorm(rows - fixedCount, matrix, fixedCount + 1 + column * leadingDimension + matrixBase, 1);
                    work[columns + column + workBase] = work[column + workBase];
                }
                for (int step = fixedCount + 1; step <= minDimension; step++)
                {
                    // The finder's result counts from 1 within columns step..columns, so adding
                    // step - 1 maps it back; a result of 1 keeps column step.
                    int pivot = step - 1 + this.pivotFinder.FindPivotIndex(columns - step + 1, work, step + workBase, 1);
                    // Only step's norms move into the pivot slot, because slot step is not read
                    // again after this step.
                    if (pivot != step)
                    {
                        this.swapper.SwapVectors(rows, ref matrix, 1 + pivot * leadingDimension + matrixBase, 1, ref matrix, 1 + step * leadingDimension + matrixBase, 1);
                        int swapped = pivots[pivot + pivotBase];
                        pivots[pivot + pivotBase] = pivots[step + pivotBase];
                        pivots[step + pivotBase] = swapped;
                        work[pivot + workBase] = work[step + workBase];
                        work[columns + pivot + workBase] = work[columns + step + workBase];
                    }
                    // When step equals rows, a single-entry reflector on the diagonal is
                    // generated.
                    if (step < rows)
                    {
                        this.dispatcher.GenerateReflector(rows - step + 1, ref matrix[step + step * leadingDimension + matrixBase], ref matrix, step + 1 + step * leadingDimension + matrixBase, 1, ref tau[step + tauBase]);
                    }
                    else
                    {
                        this.dispatcher.GenerateReflector(1, ref matrix[rows + rows * leadingDimension + matrixBase], ref matrix, rows + rows * leadingDimension + matrixBase, 1, ref tau[rows + tauBase]);
                    }
                    if (step < columns)
                    {
                        // The diagonal is set to 1 so that the column from step down reads as the
                        // reflector vector during the update; it is then restored so the factored
                        // value is kept.
                        double diagonal = matrix[step + step * leadingDimension + matrixBase];
                        matrix[step + step * leadingDimension + matrixBase] = 1.0;
                        this.updater.ApplyUpdate(StringResources.GetString(923160135), rows - step + 1, columns - step, matrix, step + step * leadingDimension + matrixBase, 1, tau[step + tauBase], ref matrix, step + (step + 1) * leadingDimension + matrixBase, leadingDimension, ref work, 2 * columns + 1 + workBase);
                        matrix[step + step * leadingDimension + matrixBase] = diagonal;
                    }
                    // Updates the remaining norms instead of recomputing them, removing the entry
                    // now in row step; zero norms are skipped, which also avoids dividing by zero.
                    for (int other = step + 1; other <= columns; other++)
                    {
                        if (work[other + workBase] != 0.0)
                        {
                            double ratio = Math.Abs(matrix[step + other * leadingDimension + matrixBase]) / work[other + workBase];
                            // This equals 1 - ratio² in a form with less cancellation, clamped at
                            // 0 against rounding. E.g. norm 5 and entry 3 give ratio 0.6 and 0.64,
                            // so the new norm is 5 × 0.8 = 4.
                            ratio = Math.Max(0.0, (1.0 + ratio) * (1.0 - ratio));
                            // When the norm has shrunk too far relative to its last full value, it
                            // is recomputed over the rows below step and becomes the new
                            // reference; with no rows left it is set to zero.
                            if (ratio * Math.Pow(work[other + workBase] / work[columns + other + workBase], 2.0) <= threshold)
                            {
                                if (rows - step > 0)
                                {
                                    work[other + workBase] = this.vectorMath.ComputeNorm(rows - step, matrix, step + 1 + other * leadingDimension + matrixBase, 1);
                                    work[columns + other + workBase] = work[other + workBase];
                                }
                                else
                                {
                                    work[other + workBase] = 0.0;
                                    work[columns + other + workBase] = 0.0;
                                }
                            }
                            else
                            {
                                work[other + workBase] *= Math.Sqrt(ratio);
                            }
                        }
                    }
                }
            }
        }
    }
}
