/*
 * Stores the model's resources keyed by name, each with a list of dependents kept by this
 * collection. AttachItem reuses any resource already registered under the same name; otherwise it
 * gives the resource an id if required, indexes it, subscribes to its rename event and adds it to
 * the model's id map. RemoveItem undoes all of this, but only for writable resources that nothing
 * depends on.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines a collection of resources.
/// </summary>
public sealed class ResourceCollection : ElementCollection<Resource>
{
    internal ResourceCollection(ModelElement owner) : this(owner, null) { }

    internal ResourceCollection(ModelElement owner, string elementName) : base(owner, EncodedStrings.Get(-1168255870), elementName) { }

    internal override Resource AttachItem(Resource item, bool dryAdd)
    {
        if (item == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168255836));

        Resource existing;
        if (items.TryGetValue(item.GetName(), out existing))
            return existing;

        // A dry add, or a resource with an empty id, takes its id from the shared model counter.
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

    public override bool RemoveItem(Resource item)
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
        // With the id and collection link reset, a later AttachItem treats the resource as new and
        // assigns an id.
        item.SetId(null);
        item.SetCollection(null);

        // disconnects event handler
        item.RemoveNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));

        return true;
    }

    private void onNameChanged(NamedItem sender, ValueChangedEventArgs<string> e)
    {
        // Called before the name changes, since the old name is read from sender as the key to
        // move. Duplicate names throw and leave both maps untouched.
        if (Contains(e.GetNewValue()))
            throw new ArgumentException(EncodedStrings.Get(-1168255831));

        items.Remove(sender.GetName());
        items.Add(e.GetNewValue(), (Resource)sender);

        List<ModelItem> l = dependencies[sender.GetName()];
        dependencies.Remove(sender.GetName());
        dependencies.Add(e.GetNewValue(), l);
    }
}
