  /// <summary>
  /// A struct that holds an item together with its row and column.
  /// </summary>
  internal struct TraceEntry
  {
    /// <summary>
    /// the item.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public od Item;
    /// <summary>
    /// the column.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Column;
    /// <summary>
    /// the row.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Row;

    /// <summary>
    /// initializes a new instance of the <see cref="TraceEntry" /> struct.
    /// </summary>
    /// <param name="multiIndex">the column.</param>
    /// <param name="index">the row.</param>
    /// <param name="multiArray">the item.</param>
    public TraceEntry(int multiIndex, int index, od multiArray)
    {
      this.Row = index;
      this.Item = multiArray;
      this.Column = multiIndex;
    }

    /// <summary>
    /// formats the struct.
    /// </summary>
    /// <returns>the formatted text.</returns>
    public override string ToString()
    {
      return string.Format(StringLookup.GetString(1159914333), this.Item, this.Row, this.Column);
    }
  }
