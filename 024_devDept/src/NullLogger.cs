/*
 * Implements ILogWriter with methods that discard every message and exception.
 */
using System;

internal sealed class NullLogger : ILogWriter
{
    public NullLogger()
    {
    }

    public void LogWarning(string log)
    {
    }

    public void LogWarning(string log, Exception ex)
    {
    }

    public void LogDebug(string log)
    {
    }

    public void LogError(string log)
    {
    }

    public void LogError(string log, Exception ex)
    {
    }
}
