/*
 * Logging contract with info, debug and warning levels; the info and warning methods also have
 * overloads that take an exception.
 */
using System;

internal interface ILogger
{
    void LogInfo(string message);
    void LogInfo(string message, Exception exception);
    void LogDebug(string message);
    void LogWarning(string message);
    void LogWarning(string message, Exception exception);
}
