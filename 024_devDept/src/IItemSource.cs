/// <summary>
/// Exposes an optional current expression, with typed retrieval through TryGetItem.
/// </summary>
internal interface IItemSource
{
    bool HasItem();

    Expression2 GetItem();

    bool TryGetItem<T>(out T item) where T : class, Expression2;
}
