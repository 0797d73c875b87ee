/// <summary>
/// What the regions of a 2D Boolean of ContourBooleanOps came out as: a union, a plain union of
/// nested regions, or regions that hold difference material (a hole lying inside a region).
/// </summary>
internal enum ResultState
{
    Union,
    SimpleUnion,
    DifferenceMaterial
}
