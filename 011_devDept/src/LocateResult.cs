/// <summary>
/// Where a point was found by VisibilityTracer: strictly inside the cell of the returned edge, on
/// that edge, on its origin vertex, or outside the triangulation (the walk left it or hit a
/// constrained edge it may not cross).
/// </summary>
internal enum LocateResult
{
    InTriangle,
    OnEdge,
    OnVertex,
    Outside
}
