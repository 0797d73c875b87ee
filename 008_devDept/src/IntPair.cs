using System.Diagnostics;

/// <summary>
/// Pair of integer values
/// </summary>
internal struct IntPair
{
    /// <summary>
    /// Both fields are hidden from the debugger view; read them through GetFirst and GetSecond.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly int first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly int second;

    /// <summary>
    /// Creates a pair
    /// </summary>
    /// <param name="first">The first value</param>
    /// <param name="second">The second value</param>
    public IntPair(int first, int second)
    {
        this.first = first;
        this.second = second;
    }

    #region Public Methods

    public int GetFirst()
    {
        return this.first;
    }

    public int GetSecond()
    {
        return this.second;
    }

    /// <summary>
    /// The text layout comes from a resource string that takes the first value as argument 0 and
    /// the second as argument 1.
    /// </summary>
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984648277), this.GetFirst(), this.GetSecond());
    }

    #endregion
}
