using devDept.Geometry;

/// <summary>
/// Priority queue of 4096 bins indexed by a coarse base-2 logarithm of the weight. Elements in one
/// bin come out in insertion order. Dequeue takes the highest nonempty bin, so smaller weights
/// leave first.
/// </summary>
internal sealed class BucketQueue
{
    private const int buc_Num = 4096;
    private const int buc_Q3_min = 2047;
    private const int buc_Q3_min2 = 2048;

    private EdgeEntry[] firstInBin;
    private EdgeEntry[] lastInBin;
    private int[] nextBin;

    private int topBin;
    private int count;

    public BucketQueue()
    {
        firstInBin = new EdgeEntry[buc_Num];
        lastInBin = new EdgeEntry[buc_Num];
        nextBin = new int[buc_Num];

        topBin = -1;
        count = 0;

    }

    public int Count()
    {
        return count;
    }

    /// <summary>
    /// Enqueues an element in the bin chosen from the base-2 logarithm of its weight.
    /// </summary>
    public void Enqueue(EdgeEntry item)
    {

        count++;

        int bin;
        double ratio;
        int level, half;
        double factor;
        int next, step, isAbove;

        if (item.Weight >= 1d)
        {
            ratio = item.Weight;
            isAbove = 1;
        }
        else
        {
            ratio = 1d / item.Weight;
            isAbove = 0;
        }

        level = 0;

        // Finds the power of two by repeated squaring. For weight 10: level 2 leaves ratio 2.5,
        // level 3 leaves 1.25, and 1.25 is below √2, so level becomes 6 and the bin is 2047 - 6 =
        // 2041.
        while (ratio > 2d)
        {
            step = 1;
            factor = 0.5;

            while (ratio * factor * factor > 1d)
            {
                step = step * 2;
                factor = factor * factor;
            }
            level = level + step;
            ratio = ratio * factor;
        }

        // Two bins for each power of two: below and above its square root of two.
        if (ratio > 1.4142135623730951d)
            half = 1;
        else
            half = 0;

        level = 2 * level + half;

        // Weights of at least 1 fill bins 2047 downward and weights below 1 fill bins 2048 upward,
        // so bin order matches descending weight.
        if (isAbove > 0)
        {
            bin = buc_Q3_min - level;
        }
        else
        {
            bin = buc_Q3_min2 + level;
        }

        // Nonempty bins form a chain through nextBin in descending bin order, headed by topBin and
        // ended by -1.
        if (firstInBin[bin] == null)
        {
            // The bin was empty: link it into the chain of nonempty bins.
            if (bin > topBin)
            {
                nextBin[bin] = topBin;
                topBin = bin;
            }
            else
            {
                // The scan stops at the nearest nonempty bin above, which always exists because
                // bin is not above topBin. The new bin is spliced in right after it.
                next = bin + 1;
                for (; firstInBin[next] == null; next++) { }
                nextBin[bin] = nextBin[next];
                nextBin[next] = bin;
            }
            firstInBin[bin] = item;
        }
        else
        {
            // Append the element to the end of the nonempty bin.
            lastInBin[bin].Sibling = item;
        }

        lastInBin[bin] = item;
        item.Sibling = null;
    }

    public void Enqueue(ref Edge3 owner, double weight, TaggedPlanePoint parent, TaggedPlanePoint left, TaggedPlanePoint right)
    {
        var item = new EdgeEntry();
        item.Owner = owner;
        item.Weight = weight;
        item.Parent = parent;
        item.Left = left;
        item.Right = right;
        Enqueue(item);
    }

    /// <summary>
    /// Dequeues and returns the first element of the highest nonempty bin.
    /// </summary>
    public EdgeEntry Dequeue()
    {
        // An empty queue returns null and leaves count unchanged.
        if (topBin < 0)
        {
            return null;
        }

        count--;

        EdgeEntry item;
        item = firstInBin[topBin];
        firstInBin[topBin] = item.Sibling;
        // Removing the last element also leaves firstInBin null, because Sibling was null. Enqueue
        // relies on that to detect an empty bin.
        if (item == lastInBin[topBin])
        {
            topBin = nextBin[topBin];
        }

        return item;
    }

}
