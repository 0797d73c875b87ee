/// <summary>
/// Covariant value provider, so a provider of a derived type converts to a provider of its base
/// type.
/// </summary>
internal interface IProvider<out T>
{
    T GetValue();
}
