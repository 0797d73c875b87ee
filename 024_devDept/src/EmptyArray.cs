/// <summary>
/// Hands out one shared zero-length array per element type, so repeated requests allocate nothing.
/// </summary>
internal static class EmptyArray<T>
{
    private static readonly T[] _empty = new T[0];

    public static T[] Get()
    {
        return _empty;
    }
}
