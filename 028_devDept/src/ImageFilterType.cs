/// <summary>
/// Image filtering choice; adaptive filtering, value zero, is the only member.
/// </summary>
internal enum ImageFilterType
{
    AdaptiveFiltering = 0,
}
