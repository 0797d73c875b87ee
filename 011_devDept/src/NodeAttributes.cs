/// <summary>
/// Attributes of a record tree node (TreeNode4.NodeDetails.Attributes); the readers only carry them along.
/// </summary>
internal sealed class NodeAttributes
{
}
