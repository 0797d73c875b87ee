/// <summary>
/// Empty sealed class whose only member is a public parameterless constructor.
/// </summary>
internal sealed class Placeholder
{
    public Placeholder()
    {
    }
}
