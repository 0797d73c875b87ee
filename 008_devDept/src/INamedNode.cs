/// <summary>
/// Exposes a node's name and its GlyphTableRecord content.
/// </summary>
internal interface INamedNode
{
	string Name();

	GlyphTableRecord GetContent();
}
