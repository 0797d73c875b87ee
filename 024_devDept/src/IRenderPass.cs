/// <summary>
/// Visitor contract, contravariant in its item type, that receives an item, an item source and a
/// decoder builder.
/// </summary>
internal interface IRenderPass<in T>
{
    void Visit(T item, IItemSource source, PrefixCodeDecoderBuilder builder);
}
