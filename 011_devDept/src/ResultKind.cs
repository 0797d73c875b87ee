/// <summary>
/// How two outlines met in a 2D Boolean of ContourBooleanOps: apart, one inside the other, or
/// joined by a traced result.
/// </summary>
internal enum ResultKind
{
    Disjoint,
    Contained,
    SimpleUnion
}
