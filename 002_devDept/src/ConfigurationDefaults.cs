/*
 * Supplies a single fixed TextRecord built from table strings.
 */
using System.Collections.Generic;

internal sealed class ConfigurationDefaults
{
    private static readonly List<TextRecord> items = new List<TextRecord>
    {
        new TextRecord(StringTable.plg(-908690721), StringTable.plg(-908691137), StringTable.plg(-908691150), StringTable.plg(-908691157), StringTable.plg(-909099112))
    };

    /// <summary>
    /// Returns the shared static list itself, so a change made by any caller is seen by every later
    /// caller.
    /// </summary>
    public static List<TextRecord> GetItems()
    {
        return items;
    }
}
