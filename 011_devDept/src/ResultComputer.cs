/// <summary>
/// Computes a per-element value by passing geometry, the element index, the grid and a series that
/// ArrayOps.ExtractSeries takes from geometry at the given offset to TetraElement.MaximumAngleSine.
/// </summary>
internal sealed class ResultComputer
{
    public ResultComputer() { }
    public void SetEnabled(bool enabled)
    {
    }
    public double ComputeValue(Geometry2 geometry, uint index, PixelGrid grid, uint offset, BoundedWork work)
    {
        return TetraElement.MaximumAngleSine(geometry, index, grid, ArrayOps.ExtractSeries(geometry.ToOffset(offset), (IDoubleVector)geometry, 3u));
    }
}
