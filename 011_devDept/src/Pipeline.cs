/*
 * Works out floating-point machine parameters at run time by probing arithmetic: radix, digits, a
 * rounding flag, epsilon, and the minimum and maximum exponents and values. MachineParameters
 * supplies radix, digits and rounding. ArrayReader.FindMinExponent probes the lowest exponent from
 * four starting values, and LevelEstimator.ComputeBound derives the maximum exponent and value.
 * All of them share one Context, whose Add performs each sum. ComputeBasis probes on its first
 * call and returns cached fields afterwards, unless an irregular exponent pattern was found.
 */
using System;

internal sealed class Pipeline
{
    private Context context;
    private MachineParameters machineParameters;
    private ArrayReader arrayReader;
    private LevelEstimator levelEstimator;
    private bool firstCall;
    private bool irregular;
    private bool cachedRounds;
    private int radix;
    private int maxExponent;
    private int minExponent;
    private int digits;
    private double epsilon;
    private double maxValue;
    private double minValue;
    public Pipeline(Context sharedContext, MachineParameters parameters, ArrayReader reader, LevelEstimator estimator)
    {
        context = sharedContext;
        machineParameters = parameters;
        arrayReader = reader;
        levelEstimator = estimator;
        firstCall = true;
        irregular = false;
    }
    /// <summary>
    /// Creates its own Context and gives the same instance to all three helpers.
    /// </summary>
    public Pipeline()
    {
        Context sharedContext = new Context();
        MachineParameters parameters = new MachineParameters(sharedContext);
        ArrayReader reader = new ArrayReader(sharedContext);
        LevelEstimator estimator = new LevelEstimator(sharedContext);
        context = sharedContext;
        machineParameters = parameters;
        arrayReader = reader;
        levelEstimator = estimator;
        firstCall = true;
        irregular = false;
    }
    public void ComputeBasis(ref int resultRadix, ref int resultDigits, ref bool resultRounds, ref double resultEpsilon, ref int resultMinExponent, ref double resultMinValue, ref int resultMaxExponent, ref double resultMaxValue)
    {
        double temp;
        int positiveMin, negativeMin, positiveMinScaled, counter;
        double half, power, one, correction;
        bool ieee;
        int negativeMinScaled;
        double sixth, small, zero, reciprocal, two, third;
        bool ieeeRounding;
        bool rounds;
        ieee = false;
        negativeMinScaled = 0;
        positiveMinScaled = 0;
        counter = 0;
        negativeMin = 0;
        positiveMin = 0;
        power = 0.0;
        temp = 0.0;
        correction = 0.0;
        half = 0.0;
        one = 0.0;
        reciprocal = 0.0;
        sixth = 0.0;
        small = 0.0;
        third = 0.0;
        two = 0.0;
        zero = 0.0;
        ieeeRounding = false;
        // rounds is read from the cache, so calls after the first report the value found on the
        // first call.
        rounds = cachedRounds;
        if (firstCall)
        {
            zero = 0.0;
            one = 1.0;
            two = 2.0;
            machineParameters.Compute(ref radix, ref digits, ref rounds, ref ieeeRounding);
            cachedRounds = rounds;
            temp = radix;
            // power starts as radix to the minus digits, e.g. 2^-53 for radix 2 and 53 digits, and
            // also caps the final epsilon.
            power = System.Math.Pow(temp, (double)(-digits));
            epsilon = power;
            // 2/3 - 1/2 gives a sixth, and twice that gives a third. third - half + sixth would be
            // 0 in exact arithmetic, so its absolute value measures the rounding error; it is
            // raised to at least power.
            temp = two / 3.0;
            half = one / 2.0;
            sixth = context.Add((double)temp, (double)(-half));
            third = context.Add(sixth, sixth);
            temp = (double)context.Add((double)third, (double)(-half));
            temp = (double)context.Add((double)temp, (double)sixth);
            temp = System.Math.Abs(temp);
            if (temp < (double)epsilon)
            {
                temp = epsilon;
            }
            epsilon = 1.0;
            // Repeatedly adds and removes a slightly reduced half to shrink the estimate, stopping
            // when it no longer decreases or reaches zero; epsilon ends as the last value that
            // passed.
            while (true)
            {
                if (!(epsilon > temp) || !(temp > zero))
                {
                    break;
                }
                else
                {
                    epsilon = temp;
                    correction = (double)context.Add((double)half * epsilon, System.Math.Pow(two, 5.0) * System.Math.Pow(epsilon, 2.0));
                    correction = (double)context.Add((double)half, (double)(-correction));
                    temp = (double)context.Add((double)half, (double)correction);
                    correction = (double)context.Add((double)half, (double)(-temp));
                    temp = (double)context.Add((double)half, (double)correction);
                }
            }
            if (power < (double)epsilon)
            {
                epsilon = power;
            }
            // small becomes radix^-3 (1/8 for radix 2), so the four probes start from 1, -1, 1 +
            // radix^-3 and its negative.
            reciprocal = one / (double)radix;
            small = one;
            for (counter = 1; counter <= 3; counter++)
            {
                small = (double)context.Add((double)small * reciprocal, (double)zero);
            }
            power = (double)context.Add((double)one, (double)small);
            arrayReader.FindMinExponent(ref positiveMin, (double)one, (int)radix);
            arrayReader.FindMinExponent(ref negativeMin, (double)(-one), (int)radix);
            arrayReader.FindMinExponent(ref positiveMinScaled, (double)power, (int)radix);
            arrayReader.FindMinExponent(ref negativeMinScaled, (double)(-power), (int)radix);
            ieee = false;
            // Equal results for the plain and offset starting values give that exponent. A
            // difference of exactly 3 shifts the plain result by digits - 1 and sets ieee: for
            // example, -1073 and -1070 with 53 digits give -1021. Any other pattern takes the
            // smallest value and sets irregular.
            if (positiveMin == negativeMin && positiveMinScaled == negativeMinScaled)
            {
                if (positiveMin == positiveMinScaled)
                {
                    minExponent = positiveMin;
                }
                else if (positiveMinScaled - positiveMin == 3)
                {
                    minExponent = positiveMin - 1 + digits;
                    ieee = true;
                }
                else
                {
                    minExponent = System.Math.Min(positiveMin, positiveMinScaled);
                    irregular = true;
                }
            }
            else if (positiveMin == positiveMinScaled && negativeMin == negativeMinScaled)
            {
                if (System.Math.Abs(positiveMin - negativeMin) == 1)
                {
                    minExponent = System.Math.Max(positiveMin, negativeMin);
                }
                else
                {
                    minExponent = System.Math.Min(positiveMin, negativeMin);
                    irregular = true;
                }
            }
            else if (System.Math.Abs(positiveMin - negativeMin) == 1 && positiveMinScaled == negativeMinScaled)
            {
                if (positiveMinScaled - System.Math.Min(positiveMin, negativeMin) == 3)
                {
                    minExponent = System.Math.Max(positiveMin, negativeMin) - 1 + digits;
                }
                else
                {
                    minExponent = System.Math.Min(positiveMin, negativeMin);
                    irregular = true;
                }
            }
            else
            {
                minExponent = System.Math.Min(positiveMin, System.Math.Min(negativeMin, System.Math.Min(positiveMinScaled, negativeMinScaled)));
                irregular = true;
            }
            // irregular is never cleared, so once it is set every later call repeats the whole
            // probe.
            firstCall = false;
            if (irregular)
                firstCall = true;
            ieee |= ieeeRounding;
            // minValue = radix^(minExponent - 1), built by 1 - minExponent divisions; radix 2 and
            // minExponent -1021 give 1022 halvings, i.e. 2^-1022.
            minValue = 1.0;
            for (counter = 1; counter <= 1 - minExponent; counter++)
            {
                minValue = context.Add(minValue * reciprocal, (double)zero);
            }
            levelEstimator.ComputeBound(radix, digits, minExponent, ieee, ref maxExponent, ref maxValue);
        }
        resultRadix = radix;
        resultDigits = digits;
        resultRounds = rounds;
        resultEpsilon = epsilon;
        resultMinExponent = minExponent;
        resultMinValue = minValue;
        resultMaxExponent = maxExponent;
        resultMaxValue = maxValue;
    }
}
