using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
    public partial class Solver
    {
#pragma warning disable IDE0071 // Simplify interpolation
#pragma warning disable IDE1006 // Naming Styles

        internal sealed class ConjugateGradient
        {
            private int[] startAt;
            private List<int> colNo;
            List<double> matrix;
            double[] loadVector;
            double[] deltaX;
            double tolerance = 0.000001;
            /// <summary>
            /// Creates a solver with the default tolerance.
            /// </summary>
            public ConjugateGradient()
            {
            }

            /// <summary>
            /// Creates a solver for the given system stored in compressed rows.
            /// The solution is written to <paramref name="deltaX"/>.
            /// </summary>
            /// <param name="startAt">The start position of each row.</param>
            /// <param name="colNo">The column indices.</param>
            /// <param name="matrix">The non-zero values.</param>
            /// <param name="loadVector">The right-hand side.</param>
            /// <param name="deltaX">The solution vector.</param>
            /// <param name="tolerance">The convergence tolerance.</param>
            public ConjugateGradient(int[] startAt, List<int> colNo, List<double> matrix, double[] loadVector, double[] deltaX, double tolerance)
            {
                this.startAt = startAt;
                this.colNo = colNo;
                this.matrix = matrix;
                this.loadVector = loadVector;
                this.deltaX = deltaX;
                this.tolerance = tolerance;
            }
            
            public ConjugateGradient(double tolerance)
            {
                this.tolerance = tolerance;
            }

            /// <summary>
            /// Solve the equations, using a conjugate gradient method,
            /// while saving the matrix values and column numbers using an element-by-element
            /// strategy.  The result is a solution vector, Delta, along with a convergence
            /// flag.  The user can change the tolerance for convergence by passing in
            /// a value to "tolerance".
            /// </summary>
            /// <returns>
            /// True if the method converged; the number of iterations is in the iterations parameter.
            /// </returns>
            /// <param name="iterations">The number of iterations performed.</param>
            internal bool PreconGradEbeSymmetric(WorkUnit workUnit, string message, BackgroundWorker worker, DoWorkEventArgs e, out int iterations)
            {
                // startAt has one extra slot that closes the last row, so the number of equations
                // is its length minus one.
                int n = startAt.Length-1;

                int totalNumThreads = UtilityEx.GetCpuCount(n, out int[] lowBounds, out int[] upBounds);

                // Each thread needs a full-length buffer, because the symmetric product also
                // writes to rows outside its own range.
                double[][] solX = new double[totalNumThreads][];
                for (int i = 0; i < solX.Length; i++)
                    solX[i] = new double[n];

                double[] residual = new double[n];
                double[] p = new double[n];
                double[] var = new double[n];

                int numIter;
                double lastR, r, pVar, alpha, beta;
                double progressLast = 0;

                iterations = numIter = 0;

                // deltaX starts at zero, so the initial residual equals the load vector.
                loadVector.CopyTo(residual, 0);
                residual.CopyTo(p, 0);

                r = Dot(residual, residual);
                // Convergence is relative: the loop stops once the squared residual drops below
                // tolerance squared times the initial value. With tol 1e-6 that is a 1e-12
                // reduction in r.
                double maxR = r;

                // Iterations are capped at n; a count equal to n means the method is reported as
                // not converged.
                while (numIter < n && r > tolerance * tolerance * maxR)
                {
                    // multiply the matrix by the search direction
                    var = MultiplyMatrixVector(n, p, matrix, colNo, startAt, totalNumThreads, lowBounds, upBounds, solX);
                    pVar = Dot(p, var);
                    // The update assumes pVar is nonzero; a null search direction would produce
                    // NaN or infinity.
                    alpha = r / pVar;
                    lastR = r;

                    for (int i = 0; i < n; i++)
                    {
                        // update solution vector
                        deltaX[i] += alpha * p[i];

                        // subtract off alpha*var to get residual vector
                        residual[i] -= alpha * var[i];
                    }

                    r = Dot(residual, residual);
                    // This is the Fletcher–Reeves ratio, so the new direction stays conjugate to
                    // the previous one.
                    beta = r / lastR;
                    for (int i = 0; i < n; i++)
                    {
                        // update search direction
                        p[i] = residual[i] + beta * p[i];
                    }

                    numIter++;

                    // Progress is measured as the drop in r and is only reported when it grows, so
                    // the bar never moves backwards even though r can fluctuate.
                    double progress = maxR - r;
                    if (progress > progressLast)
                    {
                        workUnit.UpdateProgress(progress, maxR - tolerance * tolerance * maxR, message, worker, false);
                        progressLast = progress;
                    }
                    
                    // On cancel, deltaX keeps the partial solution and the method returns
                    // not-converged.
                    if (workUnit.Cancelled(worker, e))
                        return false;
                }

                iterations = numIter;
                // Reaching exactly n iterations counts as failure, even if the residual happened
                // to pass the test on that last step.
                return iterations != n;
            }


            /// <summary>
            /// Solve the equations, using a conjugate gradient method preconditioned
            /// by the inverse of the matrix diagonal, while saving the matrix values and
            /// column numbers using an element-by-element strategy.  The result is a
            /// solution vector, Delta, along with a convergence flag.  The user can change
            /// the tolerance for convergence by passing in a value to "tolerance".
            /// </summary>
            /// <returns>
            /// True if the method converged; the number of iterations is in the iterations parameter.
            /// </returns>
            /// <param name="iterations">The number of iterations performed.</param>
            internal bool PreconGradEbeNonSymmetric(WorkUnit workUnit, string message, BackgroundWorker worker, DoWorkEventArgs e, out int iterations)
            {
                int n = startAt.Length-1;

                int totalNumThreads = UtilityEx.GetCpuCount(n, out int[] lowBounds, out int[] upBounds);

                double[][] solX = new double[totalNumThreads][];
                for (int i = 0; i < solX.Length; i++)
                    solX[i] = new double[n];

                double[] residual = new double[n];
                double[] p = new double[n];
                double[] var = new double[n];
                double[] precon = new double[n];
                double[] diagonalInverse = new double[n];

                double lastR, r, alpha, beta, pVar;
                int numIter;
                double progressLast = 0;

                for (int i = 0; i < n; i++)
                {
                    // Compress is expected to put the diagonal first in each row; MultiplyRows
                    // relies on the same ordering.
                    double diagonal = matrix[startAt[i]];
                    // The division below needs a nonzero pivot, so solving stops with an exception
                    // instead of spreading infinities.
                    if (diagonal == 0)
                    {
                        throw new EyeshotException("Equation " + i + ": Possible singularity down the diagonal");
                    }
                    diagonalInverse[i] = 1 / diagonal;
                }

                iterations = numIter = 0;

                loadVector.CopyTo(residual, 0);

                for (int i = 0; i < n; i++)
                {
                    p[i] = diagonalInverse[i] * residual[i];
                }
                // With the preconditioner, r is residual·(D⁻¹ residual) rather than the squared
                // residual norm, so the tolerance is measured in that scaled norm.
                r = Dot(residual, p);
                double maxR = r;

                while (numIter < n && r > tolerance * tolerance * maxR)
                {
                    var = MultiplyMatrixVector(n, p, matrix, colNo, startAt, totalNumThreads, lowBounds, upBounds, solX);
                    pVar = Dot(p, var);
                    alpha = r / pVar;
                    lastR = r;

                    for (int i = 0; i < n; i++)
                    {
                        deltaX[i] += alpha * p[i];
                        residual[i] -= alpha * var[i];
                        // Applying the preconditioner is an element-wise scaling by the inverse
                        // diagonal, which is cheap enough to fuse with the update loop.
                        precon[i] = diagonalInverse[i] * residual[i];
                    }

                    r = Dot(residual, precon);

                    beta = r / lastR;
                    for (int i = 0; i < n; i++)
                    {
                        p[i] = precon[i] + beta * p[i];
                    }

                    numIter++;

                    double progress = maxR - r;
                    if (progress > progressLast)
                    {
                        workUnit.UpdateProgress(progress, maxR - tolerance * tolerance * maxR, message, worker, false);
                        progressLast = progress;
                    }
                    
                    if (workUnit.Cancelled(worker, e))
                        return false;
                }
                iterations = numIter;
                return iterations != n;
            }

            /// <summary>
            /// Multiplies the symmetric matrix, stored in compressed rows, by the given vector.
            /// </summary>
            /// <param name="dimension">The number of equations.</param>
            /// <param name="vector">The vector to multiply.</param>
            /// <param name="val">The non-zero values.</param>
            /// <param name="colNo">The column indices.</param>
            /// <param name="startAt">The start position of each row.</param>
            /// <param name="cpu">The number of threads.</param>
            /// <param name="lowBounds">The first row of each thread.</param>
            /// <param name="upBounds">The row after the last row of each thread.</param>
            /// <param name="row">The partial result of each thread.</param>
            /// <returns>The product.</returns>
            static double[] MultiplyMatrixVector(int dimension, double[] vector, List<double> val, List<int> colNo, int[] startAt, int cpu, int[] lowBounds, int[] upBounds, double[][] row)
            {
                // y holds the compensation terms for the summation and is discarded afterwards.
                double[] b = new double[dimension];
                double[] y = new double[dimension];

                System.Threading.Tasks.Parallel.For(0, cpu, (k) =>
                {
                    // A thread only touches rows from lowBounds[k] onward, since its rows only
                    // carry into columns stored after the diagonal; earlier entries are never
                    // written and never read.
                    Array.Clear(row[k], lowBounds[k], dimension - lowBounds[k]);
                    MultiplyRows(lowBounds[k], upBounds[k], vector, val, colNo, startAt, row[k]);
                    
                });

                // this loop was separated from the Parallel loop above. Doing this
                // avoids race conditions.
                SumRows(row, lowBounds, dimension, cpu, b, y);

                return b;
            }

            /// <summary>
            /// Adds up the partial results of each thread using compensated summation.
            /// </summary>
            /// <param name="row">The partial result of each thread.</param>
            /// <param name="lowBounds">The first row of each thread.</param>
            /// <param name="dimension">The number of equations.</param>
            /// <param name="cpu">The number of threads.</param>
            /// <param name="sum">The resulting sum.</param>
            /// <param name="compensation">The running compensation.</param>
            private static void SumRows(double[][] row, int[] lowBounds, int dimension, int cpu, double[] sum, double[] compensation)
            {
                // Threads are summed in a fixed order, which keeps the result deterministic from
                // run to run.
                for (int k = 0; k < cpu; k++)
                {
                    for (int i = lowBounds[k]; i < dimension; i++)
                    {
                        // Kahan step: the error lost when adding w is stored and subtracted in the
                        // next addition at the same index.
                        double w = row[k][i] - compensation[i];
                        double u = sum[i] + w;
                        compensation[i] = (u - sum[i]) - w;
                        sum[i] = u;
                    }
                }
            }

            /// <summary>
            /// Multiplies the given range of rows by the vector.
            /// </summary>
            /// <param name="low">The first row.</param>
            /// <param name="up">The row after the last one.</param>
            /// <param name="val">The vector to multiply.</param>
            /// <param name="vectorList">The non-zero values.</param>
            /// <param name="colNoList">The column indices.</param>
            /// <param name="startAt">The start position of each row.</param>
            /// <param name="row1">The partial result.</param>
            private static void MultiplyRows(int low, int up, double[] val, List<double> vectorList, List<int> colNoList, int[] startAt, double[] row1)
            {
                for (int j = low; j < up; j++)
                {
                    int at2 = startAt[j];
                    int post2 = startAt[j + 1];

                    // add contribution to this row using main element
                    row1[j] += vectorList[at2] * val[colNoList[at2]];

                    // loop over other positions
                    for (int loop2 = at2 + 1; loop2 < post2; loop2++)
                    {
                        int col = colNoList[loop2];
                        double useValue = vectorList[loop2];

                        // add contribution to this row using off-diagonal
                        // positions
                        row1[j] += useValue * val[col];

                        // carry contribution to other row
                        row1[col] += useValue * val[j];
                    }
                }
            }
            /// <summary>
            /// Dot product
            /// </summary>
            /// <param name="fromarray1">The first vector.</param>
            /// <param name="toarray2">The second vector.</param>
            /// <returns>The dot product.</returns>
            static double Dot(double[] fromarray1, double[] toarray2)
            {
                // A plain serial sum with no compensation, unlike SumRows.
                double termSum = 0;
                for (int i = 0, size = fromarray1.Length; i < size; i++)
                {
                    termSum += fromarray1[i] * toarray2[i];
                }
                return termSum;
            }
        }
#pragma warning restore IDE0071 // Simplify interpolation
#pragma warning restore IDE1006 // Naming Styles
    }
}
