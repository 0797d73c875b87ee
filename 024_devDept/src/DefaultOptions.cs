using System.Diagnostics.CodeAnalysis;
static class DefaultOptions {
    public static readonly byte DefaultPriority = 11;
    public static readonly System.Nullable<byte> OptionalPriority = null;
    /// <summary>
    /// Both flags are readonly and false, so the two getters always return false.
    /// </summary>
    static readonly bool firstFlag = false;
    static readonly bool secondFlag = false;
    /// <summary>
    /// The default command runs NoOpHandler, which does nothing.
    /// </summary>
    static readonly Command defaultHandler = new Command(StringTable.GetString(873862664), NoOpHandler);
    public static bool IsFirstFlagEnabled() {
        return firstFlag;
    }
    public static bool IsSecondFlagEnabled() {
        return secondFlag;
    }
    public static Command GetDefaultHandler() {
        return defaultHandler;
    }
    public static void NoOpHandler(CharStringCanvas canvas) {
    }
}
