/// <summary>
/// provides access to the shared localizer.
/// </summary>
internal sealed partial class Formatter
{
    private Formatter()
    {
    }

    /// <summary>
    /// Built once when the type initializes and shared by every caller; the private constructor
    /// prevents instances.
    /// </summary>
    private static readonly StackResourceLocalizer localizer = new StackResourceLocalizer(StringLookup.GetString(1159776458));

    public static StackResourceLocalizer GetLogger()
    {
        return localizer;
    }

    /// <summary>
    /// Always passes true as the second flag to Localize.
    /// </summary>
    public static string FormatMessage(string message, params object[] args)
    {
        return localizer.Localize(message, true, args);
    }

    /// <summary>
    /// Inserts true ahead of the caller's flag.
    /// </summary>
    public static void LogMessage(object source, bool flag, object[] args)
    {
        localizer.LocalizeObject(source, true, flag, args);
    }
}
