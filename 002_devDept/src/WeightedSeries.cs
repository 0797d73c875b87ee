/*
 * Immutable pair of an integer offset and a list of decimal values, with a shared empty instance
 * that has offset 0 and no values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

readonly struct WeightedSeries
{
    readonly int offset;
    readonly IReadOnlyList<decimal> values;
    #region Instance Constructor
    /// <summary>
    /// The precision argument is stored as the offset, and a null list throws
    /// ArgumentNullException.
    /// </summary>
    public WeightedSeries(int precision, [NonLocalized] IReadOnlyList<decimal> unit)
    {
        this.offset = precision;
        this.values = unit ?? throw new ArgumentNullException(nameof(unit));
    }
    #endregion
    #region Default Member(s)

    static readonly WeightedSeries empty = new WeightedSeries(0, Array.Empty<decimal>());

    #endregion

    #region static GetEmpty

    public static WeightedSeries GetEmpty() => WeightedSeries.empty;

    #endregion

    #region GetOffset

    public int GetOffset() => offset;

    #endregion

    #region Values

    [NonLocalized]
    public IReadOnlyList<decimal> Values => values;

    #endregion

    #region override ToString()

    /// <summary>
    /// Prints each value with at most two decimals, so the values 1.234 and 2 with offset 0 give
    /// "Unit = 1.23, 2, Precision = 0".
    /// </summary>
    public override string ToString()
    {
        string unitsString = string.Join(", ", this.Values.Select(u => u.ToString("0.##")));
        return string.Format("Unit = {0}, Precision = {1}", unitsString, this.GetOffset());
    }

    #endregion
}
