/// <summary>
/// Holds a single Anchor reference in its public Target field.
/// </summary>
internal sealed class ContainerWrapper
{
    public Anchor Target;
}
