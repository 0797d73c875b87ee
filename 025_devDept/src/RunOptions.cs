using System.IO;

/// <summary>
/// Output path and writers of one console run. ConsoleRunner sets them before a conversion and
/// closes them after it.
/// </summary>
internal static class RunOptions
{
    /// <summary>
    /// File the converted output goes to; FieldWriter.Write writes it through OutputWriter.
    /// </summary>
    public static string OutputPath;

    public static StreamWriter OutputWriter;

    public static StreamWriter SummaryWriter;

    public static StreamWriter DetailWriter;

    public static StreamWriter WarningWriter;

    public static StreamWriter ErrorWriter;

    public static StreamWriter TraceWriter;
}
