/// <summary>
/// Provides a static IsEnabled check whose result is always true.
/// </summary>
internal sealed class TrueProvider
{
    public TrueProvider() { }
    public static bool IsEnabled() => true;
}
