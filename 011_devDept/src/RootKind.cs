/// <summary>
/// How two line segments meet: not at all, at one point within both, along a common stretch
/// (collinear and overlapping), or only where their lines are extended.
/// </summary>
internal enum RootKind
{
    None,
    Point,
    Overlap,
    Parallel
}
