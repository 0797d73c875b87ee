/// <summary>
/// The generic getter is limited to reference types implementing Element2.
/// </summary>
internal interface IDescriptorHolder
{
    bool IsValid();
    Element2 GetHolder();
    bool TryGetHolder<T>(out T holder) where T : class, Element2;
}
