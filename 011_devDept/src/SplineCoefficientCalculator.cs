/*
 * Runs one sweep of a recurrence over an array z laid out in groups of four, writing new values
 * into alternate slots and reporting the smallest running values seen. pingPong chooses which
 * interleaved slots are read and which are written. With 0 it reads offsets -1 and +1 and writes
 * -2 and 0 around each j4; otherwise it reads 0 and +2 and writes -3 and -1. The last two steps
 * run outside the loop so their values can be returned separately.
 */
using System;

internal sealed class SplineCoefficientCalculator
{
    private AdapterFactory adapterFactory;

    public SplineCoefficientCalculator(AdapterFactory adapterFactory)
    {
        this.adapterFactory = adapterFactory;
    }

    public SplineCoefficientCalculator()
    {
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        AdapterFactory factory = new AdapterFactory(matcher, pipeline);
        this.adapterFactory = factory;
    }

    public void ComputeSplineCoefficients(int first, int last, ref double[] z, int zOffset, int pingPong, ref double dMin, ref double dMin1, ref double dMin2, ref double dN, ref double dNm1, ref double dNm2)
    {
        int j4 = 0;
        int j4p2 = 0;
        double d = 0.0;
        double temp = 0.0;
        double safeMin = 0.0;
        double eMin = 0.0;
        int index = -1 + zOffset;
        // Nothing is done, and the ref outputs stay as passed, unless last is at least first plus
        // 2.
        if ((last - first) - 1 > 0)
        {
            safeMin = this.adapterFactory.GetParameter("EPSILONET");
            // With first 1 and pingPong 0, j4 is 1, so d starts from z[1] and eMin from z[5],
            // counting positions from zOffset as 1.
            j4 = ((4 * first) + pingPong) - 3;
            eMin = z[(j4 + 4) + index];
            d = z[j4 + index];
            dMin = d;
            if (pingPong == 0)
            {
                // Each step adds the running d to the next read value to form the new entry; with
                // first 1 and last 5 the loop covers j4 4 and 8.
                for (j4 = 4 * first; j4 <= (4 * (last - 3)); j4 += 4)
                {
                    z[(j4 - 2) + index] = d + z[(j4 - 1) + index];
                    // A new entry of exactly 0 zeroes the paired output and restarts d from the
                    // next input, with dMin and eMin reset, so no division by that entry happens.
                    if (z[(j4 - 2) + index] == 0.0)
                    {
                        z[j4 + index] = 0.0;
                        d = z[(j4 + 1) + index];
                        dMin = d;
                        eMin = 0.0;
                    }
                    else if (((safeMin * z[(j4 + 1) + index]) < z[(j4 - 2) + index]) && ((safeMin * z[(j4 - 2) + index]) < z[(j4 + 1) + index]))
                    {
                        temp = z[(j4 + 1) + index] / z[(j4 - 2) + index];
                        z[j4 + index] = z[(j4 - 1) + index] * temp;
                        d *= temp;
                    }
                    else
                    {
                        z[j4 + index] = z[(j4 + 1) + index] * (z[(j4 - 1) + index] / z[(j4 - 2) + index]);
                        d = z[(j4 + 1) + index] * (d / z[(j4 - 2) + index]);
                    }
                    // dMin tracks the smallest d and eMin the smallest value written.
                    dMin = Math.Min(dMin, d);
                    eMin = Math.Min(eMin, z[j4 + index]);
                }
            }
            else
            {
                for (j4 = 4 * first; j4 <= (4 * (last - 3)); j4 += 4)
                {
                    z[(j4 - 3) + index] = d + z[j4 + index];
                    if (z[(j4 - 3) + index] == 0.0)
                    {
                        z[(j4 - 1) + index] = 0.0;
                        d = z[(j4 + 2) + index];
                        dMin = d;
                        eMin = 0.0;
                    }
                    else if (((safeMin * z[(j4 + 2) + index]) < z[(j4 - 3) + index]) && ((safeMin * z[(j4 - 3) + index]) < z[(j4 + 2) + index]))
                    {
                        temp = z[(j4 + 2) + index] / z[(j4 - 3) + index];
                        z[(j4 - 1) + index] = z[j4 + index] * temp;
                        d *= temp;
                    }
                    else
                    {
                        z[(j4 - 1) + index] = z[(j4 + 2) + index] * (z[j4 + index] / z[(j4 - 3) + index]);
                        d = z[(j4 + 2) + index] * (d / z[(j4 - 3) + index]);
                    }
                    dMin = Math.Min(dMin, d);
                    eMin = Math.Min(eMin, z[(j4 - 1) + index]);
                }
            }
            // dNm2 and dMin2 record the state before the last two steps.
            dNm2 = d;
            dMin2 = dMin;
            // For last 5 and pingPong 0, j4 is 12 and j4p2 11, so this step writes z[10] and
            // z[12]; the next step uses j4 16 and j4p2 15.
            j4 = (4 * (last - 2)) - pingPong;
            j4p2 = (j4 + (2 * pingPong)) - 1;
            z[(j4 - 2) + index] = dNm2 + z[j4p2 + index];
            if (z[(j4 - 2) + index] == 0.0)
            {
                z[j4 + index] = 0.0;
                dNm1 = z[j4p2 + 2 + index];
                dMin = dNm1;
                eMin = 0.0;
            }
            else if (((safeMin * z[j4p2 + 2 + index]) < z[(j4 - 2) + index]) && ((safeMin * z[(j4 - 2) + index]) < z[j4p2 + 2 + index]))
            {
                temp = z[j4p2 + 2 + index] / z[(j4 - 2) + index];
                z[j4 + index] = z[j4p2 + index] * temp;
                dNm1 = dNm2 * temp;
            }
            else
            {
                z[j4 + index] = z[j4p2 + 2 + index] * (z[j4p2 + index] / z[(j4 - 2) + index]);
                dNm1 = z[j4p2 + 2 + index] * (dNm2 / z[(j4 - 2) + index]);
            }
            dMin = Math.Min(dMin, dNm1);
            // dMin1 is the minimum through the second-to-last step; dMin then also takes in dN.
            dMin1 = dMin;
            j4 += 4;
            j4p2 = (j4 + (2 * pingPong)) - 1;
            z[(j4 - 2) + index] = dNm1 + z[j4p2 + index];
            if (z[(j4 - 2) + index] == 0.0)
            {
                z[j4 + index] = 0.0;
                dN = z[j4p2 + 2 + index];
                dMin = dN;
                eMin = 0.0;
            }
            else if (((safeMin * z[j4p2 + 2 + index]) < z[(j4 - 2) + index]) && ((safeMin * z[(j4 - 2) + index]) < z[j4p2 + 2 + index]))
            {
                temp = z[j4p2 + 2 + index] / z[(j4 - 2) + index];
                z[j4 + index] = z[j4p2 + index] * temp;
                dN = dNm1 * temp;
            }
            else
            {
                z[j4 + index] = z[j4p2 + 2 + index] * (z[j4p2 + index] / z[(j4 - 2) + index]);
                dN = z[j4p2 + 2 + index] * (dNm1 / z[(j4 - 2) + index]);
            }
            dMin = Math.Min(dMin, dN);
            // dN goes to z[j4+2] and eMin to position 4*last minus pingPong; for last 5 and
            // pingPong 0 these are z[18] and z[20].
            z[j4 + 2 + index] = dN;
            z[((4 * last) - pingPong) + index] = eMin;
        }
    }
}
