/// <summary>
/// A sealed class with no fields or behavior beyond its empty public constructor.
/// </summary>
internal sealed class EmptyHolder
{
    public EmptyHolder()
    {
    }
}
