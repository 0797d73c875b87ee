/// <summary>
/// The size in bytes of one element of the primitive type T, worked out once per type.
/// </summary>
internal static class TypeSizeCache<T>
{
    public static readonly int Size = System.Buffer.ByteLength(new T[1]);
}
