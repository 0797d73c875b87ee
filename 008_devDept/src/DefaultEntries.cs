/*
 * Holds one shared static list with a single ExportedMember built from resource strings.
 * GetEntries hands out that same list instance, so a change made by any caller is seen by every
 * other caller.
 */
using System.Collections.Generic;

internal sealed class DefaultEntries
{
    public DefaultEntries()
    {
    }

    private static readonly List<ExportedMember> entries = new List<ExportedMember>()
    {
        new ExportedMember(ResourceStrings.GetString(984771558), ResourceStrings.GetString(984771462), ResourceStrings.GetString(984771515), ResourceStrings.GetString(984771506), ResourceStrings.GetString(984624571)),
    };

    public static List<ExportedMember> GetEntries()
    {
        return entries;
    }
}
