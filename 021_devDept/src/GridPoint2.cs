/// <summary>
/// Holds a 2D direction X, Y that can be set directly or derived from Phase, where each whole step
/// of Phase is a quarter turn.
/// </summary>
internal sealed class GridPoint2
{
    public double X, Y, Phase;

    /// <summary>
    /// Phase 0 gives the direction (1, 0).
    /// </summary>
    public GridPoint2() { Phase = 0; UpdateDirection(); }

    /// <summary>
    /// Sets X and Y directly and leaves Phase at 0 without syncing the two.
    /// </summary>
    public GridPoint2(double a, double b)
    {
        X = a;
        Y = b;
    }

    public void SetPhase(double a)
    {
        Phase = a;
        UpdateDirection();
    }

    /// <summary>
    /// Copies Phase without recomputing X and Y, and returns this so calls can be chained.
    /// </summary>
    public GridPoint2 CopyFrom(GridPoint2 a)
    {
        X = a.X;
        Y = a.Y;
        Phase = a.Phase;
        return this;
    }

    public bool IsOnDiagonal()
    {
        // True when X squared plus Y squared is near 1, that is, when the vector has unit length.
        return NumericHelpers.IsNearZero(NumericHelpers.Square(X) + NumericHelpers.Square(Y) - (double)1) ? true : false;
    }

    public override string ToString()
    {
        string a = "[" + X + "," + Y + "]";

        return a;
    }

    private void UpdateDirection()
    {
        // Fold the phase to the range [0,4]
        double a = Phase;
        // For example, 9 folds to 1 and -1 folds to 3.
        while (a > (double)4) { a -= (double)4; }
        while (a < (double)0) { a += (double)4; }

        // Piecewise-linear walk around a square, normalized afterwards: 0 gives (1,0), 1 gives
        // (0,1), 2 gives (-1,0), 3 gives (0,-1), and 1.5 gives (-0.5,0.5), which normalizes to
        // about (-0.707,0.707).
        Coord3 h = new Coord3((a < (double)2 ? ((double)1 - a) : (a - (double)3)), (a < (double)3 ? ((a > (double)1) ? ((double)2 - a) : a) : (a - (double)4)));
        h.Normalize2D();
        X = h.X;
        Y = h.Y;
    }
}
