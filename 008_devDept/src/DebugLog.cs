/*
 * Gives a debug-only logging hook with an empty body; calls to it are removed unless DEBUG is
 * defined.
 */
using System.Diagnostics;

internal sealed class DebugLog
{
	[Conditional("DEBUG")]
	public static void WriteDebug(string a)
	{
	}
}
