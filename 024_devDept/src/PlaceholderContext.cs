/// <summary>
/// Holds no state; its only member is an empty constructor.
/// </summary>
internal sealed class PlaceholderContext
{
    public PlaceholderContext()
    {
    }
}
