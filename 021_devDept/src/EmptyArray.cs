/// <summary>
/// One shared zero-length T array, created once for each element type T.
/// </summary>
internal static class EmptyArray<T>
{
    public static readonly T[] Empty = new T[0];
}
