/// <summary>
/// Common base of the small records read from a stream (headers, keys, chunks); it adds no
/// members of its own, so a record is told apart only by its type.
/// </summary>
internal abstract class RecordBase
{
}
