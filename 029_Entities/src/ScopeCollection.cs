/*
 * Maintains the model's scopes by name together with each scope's list of dependents. AttachItem
 * returns the registered scope when the name is already present; otherwise it assigns an id if
 * needed, indexes the scope, attaches the rename handler and records the scope in the model's id
 * map. RemoveItem refuses read-only scopes and scopes that are still referenced, and otherwise
 * undoes those steps.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines a collection of scopes.
/// </summary>
public sealed class ScopeCollection : ElementCollection<Scope>
{
    internal ScopeCollection(ModelElement owner) : this(owner, null) { }

    internal ScopeCollection(ModelElement owner, string elementName) : base(owner, EncodedStrings.Get(-1168256147), elementName) { }

    internal override Scope AttachItem(Scope item, bool dryAdd)
    {
        if (item == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168256133));

        Scope existing;
        if (items.TryGetValue(item.GetName(), out existing))
            return existing;

        // The model-wide counter supplies the id on a dry add or when the scope has none.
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

    public override bool RemoveItem(Scope item)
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
        // Resetting the id and the collection link makes the scope attachable again with a new id.
        item.SetId(null);
        item.SetCollection(null);

        // disconnects event handler
        item.RemoveNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));

        return true;
    }

    private void onNameChanged(NamedItem sender, ValueChangedEventArgs<string> e)
    {
        // Executes before the rename applies, so sender.GetName() is still the key being moved. A
        // name already present throws with neither map modified.
        if (Contains(e.GetNewValue()))
            throw new ArgumentException(EncodedStrings.Get(-1168256116));

        items.Remove(sender.GetName());
        items.Add(e.GetNewValue(), (Scope)sender);

        List<ModelItem> l = dependencies[sender.GetName()];
        dependencies.Remove(sender.GetName());
        dependencies.Add(e.GetNewValue(), l);
    }
}
