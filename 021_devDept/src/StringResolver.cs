using System;

/// <summary>
/// The hidden-string lookup that 004, 021 and 028 call. Its strings live in an embedded resource that is
/// not in this repository, so each call refuses instead of producing text.
/// </summary>
internal static class StringResolver
{
    internal static string Lookup(int id)
    {
        throw new NotSupportedException("The hidden string " + id + " is not in this build.");
    }

    internal static string GetString(int id)
    {
        return Lookup(id);
    }
}
