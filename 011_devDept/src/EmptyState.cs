/// <summary>
/// Holds no state; its only member is an empty parameterless constructor.
/// </summary>
internal sealed class EmptyState
{
    public EmptyState()
    {
    }
}
