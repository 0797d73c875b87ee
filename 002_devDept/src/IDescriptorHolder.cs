/// <summary>
/// The generic getter is limited to reference types implementing Expression2.
/// </summary>
internal interface IDescriptorHolder
{
    bool IsValid();
    Expression2 GetHolder();
    bool TryGetHolder<T>(out T holder) where T : class, Expression2;
}
