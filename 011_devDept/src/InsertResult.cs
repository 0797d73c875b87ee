/// <summary>
/// Outcome of inserting a vertex into the triangulation: inserted, refused because a vertex already
/// stands at the same place, or refused because it falls on a constrained edge that was not given
/// for splitting.
/// </summary>
internal enum InsertResult
{
    Successful,
    Duplicate,
    Violating
}
