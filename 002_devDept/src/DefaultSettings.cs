using System;

internal static class DefaultSettings
{
    public static readonly byte DefaultSize = 0x0c;
    public static readonly byte? OptionalLevel = 0x11;
    static readonly bool compactMode = false;
    static readonly bool strictMode = false;
    /// <summary>
    /// The handler is built once, when the type initializes, and the same instance is shared.
    /// </summary>
    private static readonly NamedAction defaultHandler = new NamedAction("BooleanUnion", new Action<OperationContext>(ApplyDefaultSettings));
    public static bool IsCompactMode()
    {
        return compactMode;
    }
    public static bool IsStrictMode()
    {
        return strictMode;
    }
    public static NamedAction GetDefaultHandler()
    {
        return defaultHandler;
    }
    /// <summary>
    /// Copies one double from the iyt() source to the iys() target.
    /// </summary>
    public static void ApplyDefaultSettings(OperationContext a)
    {
        double value = a.iyt().yqh();
        a.iys().yqj(value);
    }
}
