/// <summary>
/// How two curves meet: not at all, at one point (crossing or touching), at two or more points, or
/// along a shared stretch (overlapping in the same or the opposite direction, coincident, collinear,
/// or along a common arc).
/// </summary>
internal enum IntersectionStatus
{
    None,
    Point,
    SinglePoint,
    TouchPoint,
    TwoPoints,
    MultiplePoints,
    Overlap,
    OverlapReversed,
    Coincident,
    Collinear,
    ArcOverlap
}
