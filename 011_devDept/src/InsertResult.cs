/// <summary>
/// Outcome of inserting a vertex into the triangulation: inserted, or refused because a vertex
/// already stands at the same place.
/// </summary>
internal enum InsertResult
{
    Successful,
    Duplicate
}
