/*
 * Read-only list of FontSlot values, one for each index from 0 to host.GetCount() - 1, filled once
 * in the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal sealed class SessionHandle : ReadOnlyCollection<FontSlot>
{
    internal SessionHandle(AutomationHost host)
          : base(new List<FontSlot>())
    {
        int slotIndex;
        for (slotIndex = 0; slotIndex < host.GetCount(); slotIndex++)
        {
            Items.Add(new FontSlot(host, slotIndex));
        }
    }
}
