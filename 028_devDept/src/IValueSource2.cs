/// <summary>
/// Covariant source that returns one value of type T on request.
/// </summary>
internal interface IValueSource2<out T>
{
    T Get();
}
