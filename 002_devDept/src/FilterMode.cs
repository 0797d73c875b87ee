/// <summary>
/// Enum with a single member, AdaptiveFiltering, whose value is zero.
/// </summary>
internal enum FilterMode
{
    AdaptiveFiltering = 0,
}
