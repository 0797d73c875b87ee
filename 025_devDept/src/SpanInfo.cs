/// <summary>
/// The span a TreeNode2 covers; the node only holds it.
/// </summary>
internal sealed class SpanInfo
{
}
