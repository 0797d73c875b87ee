/// <summary>
/// Kind of a vertex in the path graph (ItemCursor.owner): an Interior vertex lies where two
/// path segments cross; every other vertex is Outer (an end of a blocked stretch).
/// </summary>
internal enum VertexState
{
    Outer,
    Interior
}
