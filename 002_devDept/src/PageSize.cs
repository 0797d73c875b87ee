/// <summary>
/// Stores an immutable pair of point counts: GetWidth returns the per-row count and GetHeight
/// returns the per-column count.
/// </summary>
internal sealed class PageSize
{
    private readonly int _rowPoints, _colPoints;

    public PageSize(int rowPoints, int colPoints)
    {
        _rowPoints = rowPoints;
        _colPoints = colPoints;
    }

    /// <summary>
    /// A single 16-by-16 instance that GetDefault returns on every call.
    /// </summary>
    private static readonly PageSize _default = new PageSize(16, 16);

    public int GetWidth()
    {
        return _rowPoints;
    }

    public int GetHeight()
    {
        return _colPoints;
    }
    /// <summary>
    /// Gets the shared default instance.
    /// </summary>
    public static PageSize GetDefault()
    {
        return _default;
    }
    #region Additional Members
    public override string ToString()
    {
        return string.Format("PointsPerRow: {0}, PointsPerColumn: {1}", GetWidth(), GetHeight());
    }
    #endregion
}
