/// <summary>
/// CastArray retypes a struct array through object, throwing InvalidCastException when the runtime
/// refuses. Initialize is empty.
/// </summary>
internal sealed class PointerHelpers
{
    public PointerHelpers()
    {
    }

    public static TCAST[] CastArray<TCAST, T>(T[] source) where TCAST : struct where T : struct
    {
        return (TCAST[])(object)source;
    }

    [SharpDX.Tag("SharpDX.ModuleInit")]
    public static void Initialize()
    {
    }
}
