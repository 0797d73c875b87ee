using System;

/// <summary>
/// Builds an elementary reflector H = I - tau * v * v' with H * (alpha, x) = (beta, 0): x (count - 1
/// values from the 1-based offset with the given stride) is overwritten with v, alpha with beta.
/// A zero x gives tau 0, so H is the identity.
/// </summary>
internal sealed class Dispatcher2
{
    private AdapterFactory adapterFactory;
    private MagnitudeCalculator magnitude;
    private VectorMath4 vectorMath;
    private MatrixColumnScaler scaler;

    public Dispatcher2(AdapterFactory adapterFactory, MagnitudeCalculator magnitude, VectorMath4 vectorMath, MatrixColumnScaler scaler)
    {
        this.adapterFactory = adapterFactory;
        this.magnitude = magnitude;
        this.vectorMath = vectorMath;
        this.scaler = scaler;
    }

    public void GenerateReflector(int count, ref double alpha, ref double[] x, int offset, int stride, ref double tau)
    {
        if (count <= 1)
        {
            tau = 0.0;
            return;
        }
        double norm = vectorMath.ComputeNorm(count - 1, x, offset, stride);
        if (norm == 0.0)
        {
            tau = 0.0;
            return;
        }
        double beta = -Sign(magnitude.Hypot(alpha, norm), alpha);
        double safeMinimum = adapterFactory.GetParameter("S") / adapterFactory.GetParameter("E");
        int rescaled = 0;
        if (Math.Abs(beta) < safeMinimum)
        {
            // beta may be inaccurate: scale x up (at most 20 times) and compute again.
            double inverse = 1.0 / safeMinimum;
            do
            {
                rescaled++;
                scaler.ScaleColumns(count - 1, inverse, ref x, offset, stride);
                beta *= inverse;
                alpha *= inverse;
            }
            while (Math.Abs(beta) < safeMinimum && rescaled < 20);
            norm = vectorMath.ComputeNorm(count - 1, x, offset, stride);
            beta = -Sign(magnitude.Hypot(alpha, norm), alpha);
        }
        tau = (beta - alpha) / beta;
        scaler.ScaleColumns(count - 1, 1.0 / (alpha - beta), ref x, offset, stride);
        for (int j = 0; j < rescaled; j++)
        {
            beta *= safeMinimum;
        }
        alpha = beta;
    }

    private static double Sign(double value, double sign)
    {
        return sign >= 0.0 ? Math.Abs(value) : -Math.Abs(value);
    }
}
