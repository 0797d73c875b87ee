/// <summary>
/// The kind of a prefix code map, as the number read with the map.
/// </summary>
internal enum CodeKind
{
}
