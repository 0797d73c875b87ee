/// <summary>
/// How EdgeSplitter's Move ended: the target lies on the right edge, on the left edge, or strictly
/// between them.
/// </summary>
internal enum SideResult
{
    E_COLINEAR_TO_RT,
    E_COLINEAR_TO_LT,
    E_GENERAL_MOVE
}
