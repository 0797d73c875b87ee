/// <summary>
/// Immutable holder for up to four nullable decimal bounds, set through the one-, two- or
/// four-argument constructor and read back through one getter each. Any bound the chosen
/// constructor does not take stays null, and GetEmpty returns a shared instance whose four bounds
/// are all null.
/// </summary>
internal sealed class DecimalBounds
{
    private readonly System.Nullable<decimal> first;
    private readonly System.Nullable<decimal> second;
    private readonly System.Nullable<decimal> third;
    private readonly System.Nullable<decimal> fourth;
    public DecimalBounds(System.Nullable<decimal> m00)
    {
        first = m00;
    }
    public DecimalBounds(System.Nullable<decimal> m00, System.Nullable<decimal> m11)
    {
        first = m00;
        second = m11;
    }
    public DecimalBounds(System.Nullable<decimal> m00, System.Nullable<decimal> m11, System.Nullable<decimal> m22, System.Nullable<decimal> m33)
    {
        first = m00;
        second = m11;
        third = m22;
        fourth = m33;
    }
    /// <summary>
    /// Every GetEmpty caller gets this same object, which cannot change because all four fields are
    /// readonly.
    /// </summary>
    private static readonly DecimalBounds empty = new DecimalBounds(default, default, default, default);
    public static DecimalBounds GetEmpty()
    {
        return empty;
    }
    public System.Nullable<decimal> GetFirstBound()
    {
        return first;
    }
    public System.Nullable<decimal> GetSecondBound()
    {
        return second;
    }
    public System.Nullable<decimal> GetThirdBound()
    {
        return third;
    }
    public System.Nullable<decimal> GetFourthBound()
    {
        return fourth;
    }
}
