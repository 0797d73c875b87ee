/*
 * Writes into v a scaled first-column vector built from two shifts, given as real and imaginary
 * parts, and the leading block of the column-major matrix h: the 2×2 block when n is 2 and the 3×3
 * block for any other n.
 */
#nullable enable
internal sealed class HistoryLog
{
    public HistoryLog()
    {
    }

    public void ComputeResidual(int n, double[] h, int hOffset, int ldh, double sr1, double si1, double sr2, double si2, ref double[] v, int vOffset)
    {
        // The bases turn 1-based indices into array positions: h(i,j) lives at h[i + j*ldh +
        // hBase]. With hOffset 0 and ldh 3, h(2,1) maps to h[2 + 3 - 4] = h[1].
        int hBase = -1 - ldh + hOffset;
        int vBase = -1 + vOffset;
        if (n == 2)
        {
            // The entries are the real parts of the first column of (H − s1·I)(H − s2·I), with s1
            // = sr1 + i·si1 and s2 = sr2 + i·si2, divided by this scale to avoid overflow; a zero
            // scale gives a zero vector.
            double scale = Math.Abs(h[1 + ldh + hBase] - sr2) + Math.Abs(si2) + Math.Abs(h[2 + ldh + hBase]);
            if (scale == 0.0)
            {
                v[1 + vBase] = 0.0;
                v[2 + vBase] = 0.0;
                return;
            }

            double h21s = h[2 + ldh + hBase] / scale;
            v[1 + vBase] = h21s * h[1 + 2 * ldh + hBase] + (h[1 + ldh + hBase] - sr1) * ((h[1 + ldh + hBase] - sr2) / scale) - si1 * (si2 / scale);
            v[2 + vBase] = h21s * (h[1 + ldh + hBase] + h[2 + 2 * ldh + hBase] - sr1 - sr2);
            return;
        }
        else
        {
            double scale = Math.Abs(h[1 + ldh + hBase] - sr2) + Math.Abs(si2) + Math.Abs(h[2 + ldh + hBase]) + Math.Abs(h[3 + ldh + hBase]);
            if (scale == 0.0)
            {
                v[1 + vBase] = 0.0;
                v[2 + vBase] = 0.0;
                v[3 + vBase] = 0.0;
                return;
            }

            double h21s = h[2 + ldh + hBase] / scale;
            double h31s = h[3 + ldh + hBase] / scale;
            v[1 + vBase] = (h[1 + ldh + hBase] - sr1) * ((h[1 + ldh + hBase] - sr2) / scale) - si1 * (si2 / scale) + h[1 + 2 * ldh + hBase] * h21s + h[1 + 3 * ldh + hBase] * h31s;
            v[2 + vBase] = h21s * (h[1 + ldh + hBase] + h[2 + 2 * ldh + hBase] - sr1 - sr2) + h[2 + 3 * ldh + hBase] * h31s;
            v[3 + vBase] = h31s * (h[1 + ldh + hBase] + h[3 + 3 * ldh + hBase] - sr1 - sr2) + h21s * h[3 + 2 * ldh + hBase];
        }
    }

    private static class Math
    {
        public static double Abs(double value)
        {
            return System.Math.Abs(value);
        }
    }
}
