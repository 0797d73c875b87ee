/*
 * Contract that exposes a SuffixedName sequence through a single GetItems method.
 */
using System.Collections.Generic;

internal interface IArkSource
{
    IEnumerable<SuffixedName> GetItems();
}
