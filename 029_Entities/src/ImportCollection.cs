/*
 * Holds the model's imports keyed by name, each with a list of dependents that other items fill.
 * AttachItem returns any import already registered under the same name; otherwise it assigns an id
 * if needed, indexes the import, hooks its rename event and registers it in the model's id map.
 * RemoveItem reverses these steps, but only for imports that are writable and have no dependents.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines a collection of imports.
/// </summary>
public sealed class ImportCollection : ElementCollection<Import>
{
    internal ImportCollection(ModelElement owner) : this(owner, null) { }

    internal ImportCollection(ModelElement owner, string elementName) : base(owner, EncodedStrings.Get(-1168500851), elementName) { }

    internal override Import AttachItem(Import item, bool dryAdd)
    {
        if (item == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168255936));

        Import existing;
        if (items.TryGetValue(item.GetName(), out existing))
            return existing;

        // Ids come from the model-wide counter, which AssignId advances and returns.
        if (dryAdd || string.IsNullOrEmpty(item.GetId()))
            GetModel().SetIdCounter(item.AssignId(GetModel().GetIdCounter()));

        items.Add(item.GetName(), item);

        dependencies.Add(item.GetName(), new List<ModelItem>());

        // adds refs
        item.SetCollection(this);

        // connects event handler
        item.AddNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));

        // adds to root model
        GetModel().ItemsById.Add(item.GetId(), item);

        return item;
    }

    public override bool RemoveItem(string key)
    {
        return RemoveItem(this[key]);
    }

    public override bool RemoveItem(Import item)
    {
        if (item == null)
            return false;

        if (!Contains(item))
            return false;

        if (item.IsReadOnly())
            return false;

        if (dependencies[item.GetName()].Count != 0)
            return false; // only unreferenced items can be removed

        // removes from root model
        GetModel().ItemsById.Remove(item.GetId());

        // removes refs
        dependencies.Remove(item.GetName());
        items.Remove(item.GetName());
        // With the id and collection link cleared, the import can be attached again and will
        // receive a new id.
        item.SetId(null);
        item.SetCollection(null);

        // disconnects event handler
        item.RemoveNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));

        return true;
    }

    private void onNameChanged(NamedItem sender, ValueChangedEventArgs<string> e)
    {
        // Runs while sender still reports its old name, which serves as the key to move. A clash
        // with an existing name throws before either map changes.
        if (Contains(e.GetNewValue()))
            throw new ArgumentException(EncodedStrings.Get(-1168255915));

        items.Remove(sender.GetName());
        items.Add(e.GetNewValue(), (Import)sender);

        List<ModelItem> l = dependencies[sender.GetName()];
        dependencies.Remove(sender.GetName());
        dependencies.Add(e.GetNewValue(), l);
    }
}
