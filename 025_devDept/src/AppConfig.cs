using System.Reflection;

/// <summary>
/// Settings of the console converter.
/// </summary>
internal static class AppConfig
{
    /// <summary>
    /// Version shown by CommandLine.PrintVersion: the version of this assembly.
    /// </summary>
    public static string pei = Assembly.GetExecutingAssembly().GetName().Version.ToString();

    /// <summary>
    /// 1 selects the first usage text in CommandLine.PrintUsage, anything else the second.
    /// </summary>
    public static int pdu;

    /// <summary>
    /// 0 makes CommandLine.Run load and convert; 1 lets it infer the version from the path instead.
    /// </summary>
    public static int pef;
}
