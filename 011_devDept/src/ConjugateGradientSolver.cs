/*
 * Solves a sparse symmetric linear system A·x = b by conjugate gradients, either plain or with a
 * Jacobi (inverse-diagonal) preconditioner. The matrix is held in compressed-row form as row
 * pointers, column indices and values. Each row stores its diagonal as its first entry, and each
 * later entry counts for both its row and its column, so only one triangle is kept. Both solve
 * methods call MultiplyParallel once per iteration: it splits the rows across workers, each worker
 * fills its own full-length partial array, and the partials are added with compensated summation.
 * The caller's solution array is updated in place, and progress and cancellation go through the
 * supplied WorkUnit.
 */
using devDept;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

internal sealed class ConjugateGradientSolver
{
    private int[] rowPointers;
    private List<int> columnIndices;
    private List<double> values;
    /// <summary>
    /// The caller owns both arrays. rightHandSide is read only to seed the residual, and solution
    /// accumulates the answer in place.
    /// </summary>
    private double[] rightHandSide;
    private double[] solution;
    /// <summary>
    /// The tolerance is relative: the loops stop once the residual measure drops to tolerance²
    /// times its starting value.
    /// </summary>
    private double tolerance = devDept.Geometry.Utility.alsn;
    private int maxIterations;
    /// <summary>
    /// When this is set, each solve reports progress to its WorkUnit. Cancellation is checked
    /// either way.
    /// </summary>
    internal bool ReportProgress;

    /// <summary>
    /// Leaves the matrix and vectors null and maxIterations zero.
    /// </summary>
    public ConjugateGradientSolver()
    {
    }

    public ConjugateGradientSolver(int[] rowPointers, List<int> columnIndices, List<double> values, double[] rightHandSide, double[] solution, double tolerance, int maxIterations)
    {
        this.rowPointers = rowPointers;
        this.columnIndices = columnIndices;
        this.values = values;
        this.rightHandSide = rightHandSide;
        this.solution = solution;
        this.tolerance = tolerance;
        this.maxIterations = maxIterations;
    }

    /// <summary>
    /// Sets only the tolerance. The matrix, the vectors and the iteration limit stay unset.
    /// </summary>
    public ConjugateGradientSolver(double tolerance)
    {
        this.tolerance = tolerance;
    }

    public bool Solve(WorkUnit workUnit, string text, BackgroundWorker worker, DoWorkEventArgs args, out int iterations)
    {
        // The row count is one less than the number of row pointers; for example, 4 pointers mean
        // 3 rows.
        int size = this.rowPointers.Length - 1;
        double[] residual = new double[size];
        double[] direction = new double[size];
        double bestProgress = 0.0;
        // GetCpuCount returns the worker count and fills each worker's row range. The partial
        // buffers are allocated once here and reused by every multiply.
        int cpuCount = devDept.Geometry.UtilityEx.GetCpuCount(size, out int[] firstRows, out int[] lastRows);
        double[][] partials = new double[cpuCount][];
        for (int index = 0; index < partials.Length; ++index)
        {
            partials[index] = new double[size];
        }
        iterations = 0;
        int iteration = 0;
        // Starting the residual at b equals b − A·x only when the solution starts at zero. The
        // first search direction is that residual.
        this.rightHandSide.CopyTo((Array)residual, 0);
        residual.CopyTo((Array)direction, 0);
        double residualNorm = ConjugateGradientSolver.Dot(residual, residual);
        double initialNorm = residualNorm;
        // residualNorm is r·r, the squared 2-norm. With tolerance 1e-3 and an initial r·r of 25,
        // the loop runs until r·r ≤ 2.5e-5, that is ||r|| ≤ 1e-3·5. An all-zero b gives
        // initialNorm 0, so the body never runs.
        while (iteration < this.maxIterations && residualNorm > this.tolerance * this.tolerance * initialNorm)
        {
            double[] product = ConjugateGradientSolver.MultiplyParallel(size, direction, this.values, this.columnIndices, this.rowPointers, cpuCount, firstRows, lastRows, partials);
            // The step length is r·r / (p·Ap). A zero denominator is not guarded and would produce
            // an infinite or NaN step.
            double alpha = residualNorm / ConjugateGradientSolver.Dot(direction, product);
            double previousNorm = residualNorm;
            for (int index = 0; index < size; ++index)
            {
                this.solution[index] += alpha * direction[index];
                residual[index] -= alpha * product[index];
            }
            residualNorm = ConjugateGradientSolver.Dot(residual, residual);
            // beta is the ratio of the new r·r to the old one, which keeps each new direction
            // A-conjugate to the earlier ones.
            double beta = residualNorm / previousNorm;
            for (int index = 0; index < size; ++index)
                direction[index] = residual[index] + beta * direction[index];
            ++iteration;
            // Progress is the drop in r·r, measured against initialNorm·(1 − tol²), the drop
            // reached at convergence. It is reported only when it beats the best drop so far, so
            // the reported value never goes back.
            double progress = initialNorm - residualNorm;
            if (this.ReportProgress && progress > bestProgress)
            {
                workUnit.UpdateProgress(progress, initialNorm - this.tolerance * this.tolerance * initialNorm, text, worker, false, Array.Empty<string>());
                bestProgress = progress;
            }
            // On cancellation the method returns false with iterations still 0, although the
            // solution has already been changed.
            if (workUnit.Cancelled(worker, args))
            {
                return false;
            }
        }
        iterations = iteration;
        // Returns true when the tolerance stopped the loop, including the zero right-hand-side
        // case. Returns false whenever exactly maxIterations steps ran, even if that last step met
        // the tolerance.
        return iterations != this.maxIterations;
    }

    /// <summary>
    /// Runs the same iteration with z = D⁻¹r, where D is the diagonal. The measure becomes r·z
    /// instead of r·r.
    /// </summary>
    public bool SolveWithPreconditioner(WorkUnit workUnit, string text, BackgroundWorker worker, DoWorkEventArgs args, out int iterations)
    {
        int size = this.rowPointers.Length - 1;
        double[] residual = new double[size];
        double[] direction = new double[size];
        double[] preconditioned = new double[size];
        double[] inverseDiagonal = new double[size];
        for (int index = 0; index < size; ++index)
        {
            // The diagonal is read at rowPointers[index], the row's first stored entry, so each
            // row must store its diagonal first. A zero diagonal throws before any iteration runs.
            double diagonal = this.values[this.rowPointers[index]];
            if (diagonal == 0.0)
                throw new EyeshotException(StringResources.GetString(923236334));
            inverseDiagonal[index] = 1.0 / diagonal;
        }
        double bestProgress = 0.0;
        int cpuCount = devDept.Geometry.UtilityEx.GetCpuCount(size, out int[] firstRows, out int[] lastRows);
        double[][] partials = new double[cpuCount][];
        for (int index = 0; index < partials.Length; ++index)
        {
            partials[index] = new double[size];
        }
        iterations = 0;
        int iteration = 0;
        this.rightHandSide.CopyTo((Array)residual, 0);
        for (int index = 0; index < size; ++index)
            direction[index] = inverseDiagonal[index] * residual[index];
        // residualNorm here is r·z, so the stopping test and progress use the preconditioned
        // measure. For example, a diagonal of 4 with r = 2 gives r·z = 1, not 4.
        double residualNorm = ConjugateGradientSolver.Dot(residual, direction);
        double initialNorm = residualNorm;
        while (iteration < this.maxIterations && residualNorm > this.tolerance * this.tolerance * initialNorm)
        {
            double[] product = ConjugateGradientSolver.MultiplyParallel(size, direction, this.values, this.columnIndices, this.rowPointers, cpuCount, firstRows, lastRows, partials);
            double alpha = residualNorm / ConjugateGradientSolver.Dot(direction, product);
            double previousNorm = residualNorm;
            for (int index = 0; index < size; ++index)
            {
                this.solution[index] += alpha * direction[index];
                residual[index] -= alpha * product[index];
                // z is updated in the same pass as r, so the next r·z can be taken straight away.
                preconditioned[index] = inverseDiagonal[index] * residual[index];
            }
            residualNorm = ConjugateGradientSolver.Dot(residual, preconditioned);
            double beta = residualNorm / previousNorm;
            for (int index = 0; index < size; ++index)
                direction[index] = preconditioned[index] + beta * direction[index];
            ++iteration;
            double progress = initialNorm - residualNorm;
            if (this.ReportProgress && progress > bestProgress)
            {
                workUnit.UpdateProgress(progress, initialNorm - this.tolerance * this.tolerance * initialNorm, text, worker, false, Array.Empty<string>());
                bestProgress = progress;
            }
            if (workUnit.Cancelled(worker, args))
            {
                return false;
            }
        }
        iterations = iteration;
        return iterations != this.maxIterations;
    }

    /// <summary>
    /// The loop length comes from first; second must be at least that long.
    /// </summary>
    private static double Dot(double[] first, double[] second)
    {
        double sum = 0.0;
        int length = first.Length;
        for (int index = 0; index < length; ++index)
            sum += first[index] * second[index];
        return sum;
    }

    /// <summary>
    /// Returns a new array holding A·x. Ax holds the values, Jx the columns and Ix the row
    /// pointers, and temp holds one full-length buffer per worker.
    /// </summary>
    public static double[] MultiplyParallel(
      int rowNumber,
      double[] x,
      List<double> Ax,
      List<int> Jx,
      int[] Ix,
      int numberOfCPUs,
      int[] firstrow,
      int[] lastrow,
      double[][] temp)
    {
        Parallel.For(0, numberOfCPUs, new Action<int>(cpu =>
        {
            // Each worker clears and later sums only from its first row to the end. This relies on
            // stored columns never lying below their row, so that no writes land earlier.
            Array.Clear((Array)temp[cpu], firstrow[cpu], rowNumber - firstrow[cpu]);
            ConjugateGradientSolver.MultiplyRows(firstrow[cpu], lastrow[cpu], x, Ax, Jx, Ix, temp[cpu]);
        }));
        // The compensation array is new on each call, so every row's error term starts at zero.
        double[] result = new double[rowNumber];
        double[] compensation = new double[rowNumber];
        ConjugateGradientSolver.SumPartialResults(temp, firstrow, rowNumber, numberOfCPUs, result, compensation);
        return result;
    }

    /// <summary>
    /// Kahan summation. For each worker's partial from its first row on, the rounding error lost in
    /// Bs[row] is kept in kahan_offsets[row] and subtracted from the next addend.
    /// </summary>
    private static void SumPartialResults(
      double[][] localBs,
      int[] firstrow,
      int rowNumber,
      int numberOfCPUs,
      double[] Bs,
      double[] kahan_offsets)
    {
        for (int cpu = 0; cpu < numberOfCPUs; ++cpu)
        {
            for (int row = firstrow[cpu]; row < rowNumber; ++row)
            {
                double corrected = localBs[cpu][row] - kahan_offsets[row];
                double sum = Bs[row] + corrected;
                kahan_offsets[row] = sum - Bs[row] - corrected;
                Bs[row] = sum;
            }
        }
    }

    /// <summary>
    /// For each row in [firstrow, lastrow), the first entry is applied once as the diagonal. Each
    /// later entry adds value·x[column] to the row and value·x[row] to the column. Example: row 0
    /// holds (0,0)=4 and (0,2)=1 with x=(1,0,2); result[0] gains 4·1+1·2=6 and result[2] gains 1·1.
    /// </summary>
    private static void MultiplyRows(
      int firstrow,
      int lastrow,
      double[] x,
      List<double> Ax,
      List<int> Jx,
      int[] Ix,
      double[] result)
    {
        for (int row = firstrow; row < lastrow; ++row)
        {
            int start = Ix[row];
            // Every row needs at least one stored entry, because start is read without checking it
            // against the next row pointer.
            result[row] += Ax[start] * x[Jx[start]];
            for (int position = start + 1; position < Ix[row + 1]; ++position)
            {
                int column = Jx[position];
                double value = Ax[position];
                result[row] += value * x[column];
                result[column] += value * x[row];
            }
        }
    }
}
