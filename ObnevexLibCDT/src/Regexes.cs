/*
 * Pattern matching uppercase letters followed by a colon, capturing the letters as group 1.
 */
namespace Obnevex.LibCDT;

internal static class Regexes
{
	public static string LINE_START = @"([A-Z]+):";
}
