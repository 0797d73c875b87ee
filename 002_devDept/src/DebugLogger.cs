/*
 * Log has an empty body, and because of Conditional("DEBUG") its calls are dropped unless the
 * caller is compiled with DEBUG.
 */
using System.CodeDom;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

internal sealed class DebugLogger
{
    [Conditional("DEBUG")]
    public static void Log(string message)
    {
    }
}
