/// <summary>
/// Adds no members; it is a distinct sealed RecordBase type with nothing extra.
/// </summary>
internal sealed class PlainMarkerRecord : RecordBase
{
}
