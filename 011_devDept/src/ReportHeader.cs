/*
 * Builds two header strings once from numbered resource strings, joined by newlines, and wraps
 * string.Format.
 */
using System;

internal static class ReportHeader
{
    public static string HeaderLines;
    public static string PrefixedHeader;

    static ReportHeader()
    {
        HeaderLines =
            StringResources.GetString(923172645) + Environment.NewLine +
            StringResources.GetString(923172596) + Environment.NewLine +
            StringResources.GetString(923172551) + Environment.NewLine +
            StringResources.GetString(923172498) + Environment.NewLine +
            StringResources.GetString(923172442);
        // Must follow the HeaderLines assignment, which it prepends one extra line to.
        PrefixedHeader = StringResources.GetString(923172425) + Environment.NewLine + HeaderLines;
    }

    public static string FormatMessage(string format, object[] args)
    {
        // Throws FormatException when format names an index beyond args.
        return string.Format(format, args);
    }
}
