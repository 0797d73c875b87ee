/*
 * Holds one AssemblyDescriptor built from five looked-up strings at type initialization.
 * GetEntries returns that same list instance each time, so changes to it reach every caller.
 */
using System.Collections.Generic;

internal sealed class EntryRegistry
{
    #region											   Methods

    private static readonly List<AssemblyDescriptor> entries = new List<AssemblyDescriptor>()
    {
        new AssemblyDescriptor(StringResolver.Lookup(966123259), StringResolver.Lookup(966123227), StringResolver.Lookup(966123222), StringResolver.Lookup(966123183), StringResolver.Lookup(966236316))
    };
    public static List<AssemblyDescriptor> GetEntries()
    {
        return EntryRegistry.entries;
    }
    #endregion									  Methods
}
