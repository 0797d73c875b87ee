/*
 * Precomputes sine and cosine for two angle families in 257-entry tables, then serves them by
 * integer coordinates. The constructor fills every table once, and LookupSinCos only reads the
 * tables by index.
 */
using System;

internal sealed class AngleLookupTable
{
    private double[] thetaCos;
    private double[] thetaSin;
    private double[] phiCos;
    private double[] phiSin;

    public AngleLookupTable()
    {
        int numTableEntries = 256;
        this.thetaCos = new double[numTableEntries + 1];
        this.thetaSin = new double[numTableEntries + 1];
        this.phiCos = new double[numTableEntries + 1];
        this.phiSin = new double[numTableEntries + 1];
        double factorB = (double)0.615479709;
        for (int iLoop = 0; iLoop <= numTableEntries; iLoop++)
        {
            // The Math.Tan argument is factorB at index 0 and falls to 0 at index 256. The phi
            // angle on the next line runs the other way, rising from 0 to factorB.
            double tan = (double)Math.Asin(Math.Tan(factorB * (numTableEntries - iLoop) / numTableEntries));
            double otherAngle = factorB * ((double)iLoop / (double)numTableEntries);
            this.thetaCos[iLoop] = (double)Math.Cos(tan);
            this.thetaSin[iLoop] = (double)Math.Sin(tan);
            this.phiCos[iLoop] = (double)Math.Cos(otherAngle);
            this.phiSin[iLoop] = (double)Math.Sin(otherAngle);
        }
    }

    public SinCosPair LookupSinCos(long x, long y, long z)
    {
        long zPow = 8 - z;
        // Shifting by 8 - z rescales x from a 2^z grid to the 256-step table, e.g. z = 6 and x = 3
        // give 3 << 2 = 12. x and y must stay within 0..2^z so the index stays within 0..256.
        long thetaIndex = ((int)x << (int)zPow) & 0xffffffffL;
        long phiIndex = ((int)y << (int)zPow) & 0xffffffffL;
        return new SinCosPair(this.thetaCos[(int)thetaIndex], this.thetaSin[(int)thetaIndex], this.phiCos[(int)phiIndex], this.phiSin[(int)phiIndex]);
    }
}
