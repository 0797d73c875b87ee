/// <summary>
/// Defines a structure holding a pair of double values.
/// </summary>
internal struct DoublePair2
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double width;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double height;

    /// <summary>
    /// Defines a full instance with both values.
    /// </summary>
    /// <param name="width">The first value.</param>
    /// <param name="height">The second value.</param>
    public DoublePair2(double width, double height)
    {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Gets the first value of the structure.
    /// </summary>
    /// <returns>Returns the first value.</returns>
    public readonly double X()
    {
        return this.width;
    }

    /// <summary>
    /// Gets the second value of the structure.
    /// </summary>
    /// <returns>Returns the second value.</returns>
    public readonly double Y()
    {
        return this.height;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // The output labels the values Width and Height, which X() and Y() return.
        return string.Format("Dimensions [ Width = {0}, Height = {1} ]", this.X(), this.Y());
    }
}
