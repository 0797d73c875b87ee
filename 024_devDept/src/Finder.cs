/// <summary>
/// Turns a value read from a document into the type a caller expects: the value itself when it
/// already is of that type, otherwise, when it is a reference, the value of the object it points at
/// (read through the compiler, following further references).
/// </summary>
internal static class Finder
{
    public static bool TryResolve<T>(Expression2 value, IBlobCompiler compiler, out T result) where T : Expression2
    {
        if (value is T typed)
        {
            result = typed;
            return true;
        }

        if (value is KeyWrapper reference)
        {
            return TryResolve(reference, compiler, out result);
        }

        result = default(T);
        return false;
    }

    /// <summary>
    /// A reference to an object the compiler does not hold gives false.
    /// </summary>
    public static bool TryResolve<T>(KeyWrapper reference, IBlobCompiler compiler, out T result) where T : Expression2
    {
        ResourceHandle handle = compiler.CreateResource(reference.GetValue());
        if (handle == null)
        {
            result = default(T);
            return false;
        }

        return TryResolve(handle.GetValue(), compiler, out result);
    }
}
