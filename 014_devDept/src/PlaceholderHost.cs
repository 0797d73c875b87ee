/// <summary>
/// Holds no state; its only member is an empty public constructor.
/// </summary>
sealed class PlaceholderHost
{
    public PlaceholderHost()
    {
    }
}
