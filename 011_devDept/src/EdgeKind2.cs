/// <summary>
/// Role of a triangulation vertex. Undead marks a vertex that stays in the vertex list but belongs
/// to no triangle (a repeated input point, or one whose triangles were all removed).
/// </summary>
internal enum EdgeKind2
{
    None,
    Constrained,
    Undead
}
