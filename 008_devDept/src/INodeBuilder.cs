/// <summary>
/// Covariant builder: a builder of a derived node type also serves as a builder of a base node
/// type.
/// </summary>
internal interface INodeBuilder<out TNode> where TNode : INamedNode
{
	TNode Build(GlyphTableRecord record, BigEndianReader reader, chm.ReadContext context);
}
