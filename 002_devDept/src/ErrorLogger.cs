using System;
using devDept.Diagnostic;

/// <summary>
/// Records errors of the licensing library that are caught and not passed on (a background
/// worker's failed retry, a form's failed action): each goes to the library log as an error.
/// </summary>
internal sealed class ErrorLogger
{
    public static void Log(Exception ex)
    {
        Logger.Instance.Error(ex.Message, ex);
    }
}
