/*
 * Computes a reflector scalar tau, a new leading value and a scaled vector from alpha and the n-1
 * entries of x, all updated in place through ref parameters. It derives beta from alpha and the
 * norm of x, and rescales upward while beta is below a safe minimum. It then scales x and restores
 * the original scale on the returned alpha.
 */
using System;

/// <summary>
/// Generates an elementary reflector that annihilates all but the first
/// entry of a vector.
/// </summary>
internal sealed class NewtonStepper
{
    private Evaluator2 evaluator;
    private BufferSet bufferSet;
    private IntegerScaler normScaler;
    private ArrayScaler arrayScaler;

    public NewtonStepper(Evaluator2 evaluator, BufferSet bufferSet, IntegerScaler normScaler, ArrayScaler arrayScaler)
    {
        this.evaluator = evaluator;
        this.bufferSet = bufferSet;
        this.normScaler = normScaler;
        this.arrayScaler = arrayScaler;
    }

    public NewtonStepper()
    {
        var comparer = new FirstLetterComparer();
        var settings = new SettingsStore();
        var defaultBufferSet = new BufferSet();
        var defaultNormScaler = new IntegerScaler();
        var defaultArrayScaler = new ArrayScaler();
        var edgeTable = new EdgeTable(settings);
        var seriesSolver = new SeriesSolver(settings);
        var vertexTable = new VertexTable(settings);
        var topology = new TopologyContext(settings, edgeTable, seriesSolver, vertexTable);
        var defaultEvaluator = new Evaluator2(comparer, topology);
        evaluator = defaultEvaluator;
        bufferSet = defaultBufferSet;
        normScaler = defaultNormScaler;
        arrayScaler = defaultArrayScaler;
    }

    public void ComputeNewtonStep(int n, ref double alpha, ref double[] x, int xOffset, int incX, ref double tau)
    {
        // When n is at most 1, or x is all zero, tau is 0 and alpha and x are left unchanged.
        if (n <= 1)
        {
            tau = 0.0;
            return;
        }

        double xNorm = normScaler.ComputeNorm(n - 1, x, xOffset, incX);
        if (xNorm == 0.0)
        {
            tau = 0.0;
            return;
        }

        double beta = -MathUtil.CopySign(bufferSet.Hypotenuse(alpha, xNorm), alpha);
        // The safe minimum is the ratio of two machine constants fetched by lookup.
        double safeMinimum = evaluator.GetMachineConstant(StringLookup.GetString(1159766172)) /
                             evaluator.GetMachineConstant(StringLookup.GetString(1159766143));

        // Rescale while beta is too small to be represented accurately
        int rescaleCount = 0;
        // Each pass multiplies x, alpha and beta by 1/safeMinimum and counts itself so the scale
        // can be undone. Afterwards beta is recomputed from the scaled values.
        if (Math.Abs(beta) < safeMinimum)
        {
            double inverseSafeMinimum = 1.0 / safeMinimum;
            do
            {
                rescaleCount++;
                arrayScaler.ScaleValues(n - 1, inverseSafeMinimum, ref x, xOffset, incX);
                beta *= inverseSafeMinimum;
                alpha = alpha * inverseSafeMinimum;
            } while (Math.Abs(beta) < safeMinimum);

            xNorm = normScaler.ComputeNorm(n - 1, x, xOffset, incX);
            beta = -MathUtil.CopySign(bufferSet.Hypotenuse(alpha, xNorm), alpha);
        }

        // For example, alpha 3 and beta -5 give tau 1.6 and x scaled by 1/8. x and alpha share
        // every rescale factor, so their ratio needs no undoing.
        tau = (beta - alpha) / beta;
        arrayScaler.ScaleValues(n - 1, 1.0 / (alpha - beta), ref x, xOffset, incX);
        alpha = beta;
        // Only beta, now stored in alpha, is scaled back, once per rescale pass.
        for (int j = 1; j <= rescaleCount; j++)
        {
            alpha = alpha * safeMinimum;
        }
    }
}
