/// <summary>
/// Logging contract for warnings and errors, each with an optional exception, plus debug messages.
/// </summary>
internal interface ILogWriter
{
    void LogWarning(string message);
    void LogWarning(string message, System.Exception exception);
    void LogDebug(string message);
    void LogError(string message);
    void LogError(string message, System.Exception exception);
}
