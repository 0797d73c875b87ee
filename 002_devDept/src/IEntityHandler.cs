/// <summary>
/// Contravariant handler, so a handler that accepts a base type can stand in for one that handles
/// derived types.
/// </summary>
internal interface IEntityHandler<in T>
{
    void Process(T item, IDescriptorHolder holder, ByteSink sink);
}
