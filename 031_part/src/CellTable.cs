/// <summary>
/// Holds two separate wc values and a wc array created on first use, plus a nested block of three
/// wc fields; the first GetCells call creates the array and later calls reuse it.
/// </summary>
internal struct CellTable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public wc PrimaryCell;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public wc SecondaryCell;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal wc[] Cells;
    /// <summary>
    /// Allocates 1025 slots only while Cells is null; since CellTable is a struct, the array is
    /// kept only in the instance the call runs on, not in copies.
    /// </summary>
    public wc[] GetCells() => Cells ?? (Cells = new wc[1025]);
    internal void ResetBlock(ref CellBlock block) => block.Reset();
    internal struct CellBlock
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public wc Cell1;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public wc Cell2;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public wc Cell3;
        internal void Reset()
        {
        }
    }
}
