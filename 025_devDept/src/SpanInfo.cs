/// <summary>
/// The span a SpanTreeNode covers; the node only holds it.
/// </summary>
internal sealed class SpanInfo
{
}
