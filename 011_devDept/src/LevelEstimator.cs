internal sealed class LevelEstimator
{
    private Context context;

    public LevelEstimator(Context rnd)
    {
        context = rnd;
    }

    public LevelEstimator()
    {
        Context tmp = new Context();
        context = tmp;
    }

    /// <summary>
    /// Builds a value for generatorIndex over the given number of iterations, then advances it a
    /// further newFields times. newFields is derived from -sequenceIndex and its nearest power of
    /// two. Both outputs are written through ref.
    /// </summary>
    public void ComputeBound(int generatorIndex, int iterations, int sequenceIndex, bool sequencePointInPlane, ref int newFields, ref double result)
    {
        int baseExponent = 1;
        int localIterations = 1;

        int k = 0;
        int m = 0;
        int n = 0;
        int localExponent = 0;

        double halton = 0;

        double halton_ = 0;
        double kth_power = 0;
        double w = 0;

        // Finds the largest power of two not above -sequenceIndex; baseExponent counts the
        // doublings. For sequenceIndex -5 the loop stops with localIterations 4, baseExponent 3
        // and k 8. A sequenceIndex of zero or more exits at once with localIterations 1.
        while (true)
        {
            k = localIterations * 2;
            if (k > -sequenceIndex)
            {
                break;
            }

            localIterations = k;
            baseExponent++;
        }

        // When -sequenceIndex is itself a power of two it is kept as m; otherwise m is the next
        // power of two and the exponent grows by one more.
        if (localIterations == -sequenceIndex)
        {
            m = localIterations;
        }
        else
        {
            m = k;
            baseExponent++;
        }

        // Picks whichever power of two, localIterations or m, lies closer to -sequenceIndex; a tie
        // chooses m. For sequenceIndex -5: localIterations 4, m 8, and 3 > -1, so n = 8.
        if (m + sequenceIndex > -localIterations - sequenceIndex)
        {
            n = 2 * localIterations;
        }
        else
        {
            n = 2 * m;
        }

        // For sequenceIndex -5 and n 8 this gives 2 fields before the parity and in-plane
        // reductions, which can each take one away.
        newFields = (n + sequenceIndex) - 1;
        if (MathUtil.Modulo((1 + baseExponent + iterations), 2) == 1 && generatorIndex == 2)
        {
            newFields = newFields - 1;
        }

        if (sequencePointInPlane)
        {
            newFields = newFields - 1;
        }

        // w starts at generatorIndex - 1 and is divided by generatorIndex on each step. With
        // generatorIndex 2 the weights run 1/2, 1/4, 1/8.
        kth_power = 1.0 / generatorIndex;
        w = generatorIndex - 1;

        halton = 0;
        localExponent = 1;
        for (; localExponent <= iterations; localExponent++)
        {
            w *= kth_power;

            // Keeps the last value below 1, so that one step past 1 can be undone once the loop
            // ends.
            if (halton < 1d)
            {
                halton_ = halton;
            }

            halton = context.Add(halton, w);
        }

        if (halton >= 1)
        {
            halton = halton_;
        }

        localExponent = 1;
        // Runs no times when newFields is zero or negative, and result is then the value from the
        // first loop.
        for (; localExponent <= newFields; localExponent++)
        {
            halton = context.Add(halton * generatorIndex, 0);
        }

        result = halton;
    }
}
