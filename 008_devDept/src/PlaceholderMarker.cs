/// <summary>
/// Empty class that holds no state and has only a public parameterless constructor.
/// </summary>
internal sealed class PlaceholderMarker
{
    public PlaceholderMarker()
    {
    }
}
