/// <summary>
/// An empty sealed class with only a parameterless constructor and no state.
/// </summary>
internal sealed class Placeholder
{
    public Placeholder()
    {
    }
}
