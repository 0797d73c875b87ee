/// <summary>
/// Mutable set of four integers (start, end, width and spacing) where Create converts logical
/// values to device units through a DeviceScale, and only width can change afterwards.
/// </summary>
sealed class TextMetrics
{
    int start;
    int end;
    int width;
    int spacing;

    #region public TextMetrics(int left, int top, int width, int height)

    public TextMetrics(int left, int top, int width, int height)
    {
        start = left;
        end = top;
        this.width = width;
        spacing = height;
    }

    #endregion

    #region public int GetStart()

    public int GetStart()
    {
        return this.start;
    }

    #endregion

    #region public int GetEnd()

    public int GetEnd()
    {
        return this.end;
    }

    #endregion

    #region public int GetWidth()

    public int GetWidth()
    {
        return this.width;
    }

    #endregion

    #region public void SetWidth(int newValue)

    public void SetWidth(int newValue)
    {
        width = newValue;
    }

    #endregion

    #region public int GetSpacing()

    public int GetSpacing()
    {
        return this.spacing;
    }

    #endregion

    #region public static TextMetrics Create(DeviceScale scale, int start, int end, int width, int spacing, int extraWidth)

    /// <summary>
    /// Shifts start left by 2 device units after scaling and adds extraWidth after scaling width,
    /// so extraWidth is already in device units. A spacing of -1 becomes 0. With a scale that
    /// doubles values, a start of 10 gives 18, and a width of 30 with an extraWidth of 4 gives 64.
    /// </summary>
    public static TextMetrics Create(DeviceScale scale, int start, int end, int width, int spacing, int extraWidth)
    {
        return new TextMetrics(scale.ToDevice(start) - 2, scale.ToDevice(end), scale.ToDevice(width) + extraWidth, spacing != -1 ? scale.ToDevice(spacing) : 0);
    }

    #endregion
}
