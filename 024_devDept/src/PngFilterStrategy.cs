/// <summary>
/// Filter-selection strategy with a single adaptive-filtering member, value 0.
/// </summary>
internal enum PngFilterStrategy
{
    AdaptiveFiltering = 0
}
