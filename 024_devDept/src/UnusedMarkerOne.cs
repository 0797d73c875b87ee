/// <summary>
/// Declares no fields or methods beyond a public parameterless constructor.
/// </summary>
internal sealed class UnusedMarkerOne
{
    public UnusedMarkerOne()
    {
    }
}
