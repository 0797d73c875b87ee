/// <summary>
/// Square grid of size x size cells, stored row by row; the indexer returns the cell by reference
/// so callers can change it in place.
/// </summary>
internal sealed class Grid2D<T>
{
    private readonly int size;
    private readonly T[] cells;

    public Grid2D(int size)
    {
        this.size = size;
        cells = new T[size * size];
    }

    public ref T this[int row, int col] => ref cells[row * size + col];
}
