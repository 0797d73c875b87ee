/// <summary>
/// holds the data of a sparse matrix.
/// </summary>
internal sealed class SparseMatrixData
{
    /// <summary>
    /// Fields are public and not checked against each other; the constructor sets nothing, so the
    /// arrays start null.
    /// </summary>
    public uint ColumnCount;
    public uint RowCount;
    public yv[] ColumnData;
    public ulong ValueCount;
    public uint BlockCount;
    public uint BlockSize;
    public yv[] BlockData;

    public SparseMatrixData()
    {
    }
}
