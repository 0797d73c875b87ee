/*
 * Immutable set of optional numeric limits: a lower bound, an upper bound, a step size and a
 * precision, where null means that limit is absent. The constructors fill these slots from left to
 * right and leave the rest null. GetUnbounded hands out one shared instance with all four slots
 * empty.
 */
using System;

sealed class DecimalBounds
{
    #region Static Data Members

    /// <summary>
    /// Created once and returned by every GetUnbounded call, and because all fields are readonly,
    /// no caller can change it.
    /// </summary>
    static readonly DecimalBounds unbounded = new DecimalBounds(null, null, null, null);

    #endregion

    #region Instance Data Members

    private readonly Nullable<decimal> lowerBound;
    private readonly Nullable<decimal> upperBound;
    private readonly Nullable<decimal> stepSize;
    private readonly Nullable<decimal> precision;

    #endregion

    #region public DecimalBounds(Nullable<decimal> minimum)

    /// <summary>
    /// Sets only the lower bound and leaves the upper bound, step size and precision null, so new
    /// DecimalBounds(5) has 5 as its only limit.
    /// </summary>
    public DecimalBounds(Nullable<decimal> minimum)
    {
        this.lowerBound = minimum;
    }

    #endregion

    #region public DecimalBounds(Nullable<decimal> minimum, Nullable<decimal> maximum)

    public DecimalBounds(Nullable<decimal> minimum, Nullable<decimal> maximum)
    {
        this.lowerBound = minimum;
        this.upperBound = maximum;
    }

    #endregion

    #region public DecimalBounds(Nullable<decimal> minimum, Nullable<decimal> maximum, Nullable<decimal> stepSize, Nullable<decimal> precision)

    public DecimalBounds(Nullable<decimal> minimum, Nullable<decimal> maximum, Nullable<decimal> stepSize, Nullable<decimal> precision)
    {
        this.lowerBound = minimum;
        this.upperBound = maximum;
        this.stepSize = stepSize;
        this.precision = precision;
    }

    #endregion

    #region static GetUnbounded()

    public static DecimalBounds GetUnbounded()
    {
        return DecimalBounds.unbounded;
    }

    #endregion

    #region public Nullable<decimal> GetLowerBound()

    public Nullable<decimal> GetLowerBound()
    {
        return this.lowerBound;
    }

    #endregion

    #region public Nullable<decimal> GetUpperBound()

    public Nullable<decimal> GetUpperBound()
    {
        return this.upperBound;
    }

    #endregion

    #region public Nullable<decimal> GetStepSize()

    public Nullable<decimal> GetStepSize()
    {
        return this.stepSize;
    }

    #endregion

    #region public Nullable<decimal> GetPrecision()

    public Nullable<decimal> GetPrecision()
    {
        return this.precision;
    }

    #endregion
}
