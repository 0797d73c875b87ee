/// <summary>
/// Refreshable state holder that exposes a read-only typed value.
/// </summary>
internal interface IValueHolder<T> : IStateHolder, IRefreshable
{
    T Value { get; }
}
