/// <summary>
/// Maps the difference between two grid heights to S^(k/order), where k is clamped to ±Tolerance,
/// using 17 slots centred on 1.0. Prepare or SetPosition fixes a reference height, and the
/// single-grid Evaluate compares against it.
/// </summary>
sealed class RatioTable : SolverBase2
{
    protected uint Tolerance;
    protected uint Position;
    protected double[] Powers = new double[17];

    public RatioTable(double S = 1.0, uint order = 0)
    {
        Initialize(S, order);
    }

    public void Initialize(double S, uint order)
    {
        double pl = 1.0;
        uint MAX_N = System.Convert.ToUInt32(TableLimit.MAX_N);

        Tolerance = order;
        Position = 0;
        ArrayOps.FillArray(Powers, 1.0);
        if (order is 0)
        {
            return;
        }

        // For example, S=4 and order 2 give slots 9 and 10 values of 2 and 4, slots 7 and 6 values
        // of 0.5 and 0.25, and the outer slots stay at 4 and 0.25 because pl stops growing.
        double pu = pl = System.Math.Pow(S, 1.0 / order);
        for (uint i = 1; i <= MAX_N; ++i)
        {
            Powers[8 + i] = pl;
            Powers[8 - i] = 1.0 / pl;
            if (i < order)
            {
                pl *= pu;
            }
        }
    }

    /// <summary>
    /// With Tolerance 2, i=5 and j=9, j is clamped to 7 and index 10 is read.
    /// </summary>
    public double GetRatio(uint i, uint j)
    {
        if (j > i + Tolerance)
        {
            j = i + Tolerance;
        }
        else
        if (j + Tolerance < i)
        {
            j = i - Tolerance;
        }
        return Powers[8 + j - i];
    }

    public override double Evaluate(PixelGrid first, PixelGrid second)
    {
        return GetRatio(first.GetHeight(), second.GetHeight());
    }

    public void SetPosition(uint j)
    {
        Position = j;
    }

    public override void Prepare(PixelGrid j)
    {
        SetPosition(j.GetHeight());
    }

    public double GetRatio(uint j)
    {
        return GetRatio(Position, j);
    }

    public override double Evaluate(PixelGrid j)
    {
        return GetRatio(j.GetHeight());
    }

    public override double GetScale()
    {
        // When S≥1 this reads the slot that is Tolerance steps up; with order 0, every slot is 1.
        uint i = Powers[9] < 1.0 ? 0 // Lower than Identity
                                 : (Position + Tolerance);
        return GetRatio(i);
    }

    private enum TableLimit : int
    {
        MAX_N = 8,
    }
}
