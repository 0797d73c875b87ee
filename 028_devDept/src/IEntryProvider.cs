/*
 * Exposes a sequence of entry items through one enumeration method.
 */
using System.Collections.Generic;

internal interface IEntryProvider
{
    IEnumerable<EntryItem> GetEntries();
}
