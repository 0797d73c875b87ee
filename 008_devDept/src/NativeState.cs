/*
 * Read-only list of ItemView entries, one per index from zero up to the count returned by the
 * wrapper's gcu.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

[DefaultMember("Item")]
internal sealed class NativeState : ReadOnlyCollection<ItemView>
{
    internal NativeState(NativeWrapper wrapper) : base(new List<ItemView>())
    {
        for (int i = 0; i < wrapper.gcu(); i++)
        {
            this.Items.Add(new ItemView(wrapper, i));
        }
    }
}
