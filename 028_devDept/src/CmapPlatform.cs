/// <summary>
/// Platform identifiers for font cmap subtables, numbered 0 through 3.
/// </summary>
internal enum CmapPlatform
{
    Unicode = 0,
    Macintosh = 1,
    Iso = 2,
    Windows = 3,
}
