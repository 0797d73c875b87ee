/// <summary>
/// Has no fields or behaviour beyond its parameterless constructor.
/// </summary>
internal sealed class EmptyMarker
{
    public EmptyMarker()
    {
    }
}
