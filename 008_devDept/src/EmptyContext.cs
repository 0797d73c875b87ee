/// <summary>
/// Sealed class with no fields or behavior, so its instances carry no state.
/// </summary>
internal sealed class EmptyContext
{
    public EmptyContext()
    {
    }
}
