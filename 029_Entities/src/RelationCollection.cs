/*
 * Keeps relations keyed by name and links each one to the schema, types and files it refers to.
 * AttachItem swaps each of these references for the canonical instance returned by the owning
 * collection's AddItem, passing dryAdd through, and lists the relation as a dependent of each. The
 * three type references are optional and skipped when null, while the schema and the three files
 * are required. RemoveItem, allowed only for writable relations with no dependents, deletes those
 * dependent records and unhooks the four handlers. The change handlers move the relation's
 * dependent record from the old target to the new one and return the canonical instance through
 * the event args.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines a collection of relations.
/// </summary>
public sealed class RelationCollection : ElementCollection<Relation>
{
    internal RelationCollection(ModelElement owner) : this(owner, null) { }

    internal RelationCollection(ModelElement owner, string elementName) : base(owner, EncodedStrings.Get(-1168499552), elementName) { }

    internal override Relation AttachItem(Relation item, bool dryAdd)
    {
        if (item == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168253724));

        Relation existing;
        if (items.TryGetValue(item.GetName(), out existing))
            return existing;

        // Ids come from the model-wide counter whenever dryAdd is set or the relation has none.
        if (dryAdd || string.IsNullOrEmpty(item.GetId()))
            GetModel().SetIdCounter(item.AssignId(GetModel().GetIdCounter()));

        items.Add(item.GetName(), item);

        dependencies.Add(item.GetName(), new List<ModelItem>());

        // adds refs
        item.SetSchema(GetModel().GetSchemas().AddItem(item.GetSchema(), dryAdd));
        // The schema has just been replaced by the canonical instance, and its name is the key
        // under which the schemas collection tracks dependents.
        GetModel().GetSchemas().GetDependencies()[item.GetSchema().GetName()].Add(item);

        // Type references may be null. Only the ones present are made canonical and keyed by type
        // name, the key TypeCollection uses.
        if (item.GetLinkType() != null)
        {
            item.SetLinkType(GetModel().GetTypes().AddItem(item.GetLinkType(), dryAdd));
            GetModel().GetTypes().GetDependencies()[item.GetLinkType().GetTypeName()].Add(item);
        }

        if (item.GetSourceType() != null)
        {
            item.SetSourceType(GetModel().GetTypes().AddItem(item.GetSourceType(), dryAdd));
            GetModel().GetTypes().GetDependencies()[item.GetSourceType().GetTypeName()].Add(item);
        }

        if (item.GetTargetType() != null)
        {
            item.SetTargetType(GetModel().GetTypes().AddItem(item.GetTargetType(), dryAdd));
            GetModel().GetTypes().GetDependencies()[item.GetTargetType().GetTypeName()].Add(item);
        }

        // File, source file and target file are each replaced by what the files collection's
        // AddItem returns. A file used in two roles, for example as both file and source file,
        // appears twice in its dependents list, once per role.
        item.SetFile(GetModel().GetFiles().AddItem(item.GetFile(), dryAdd));
        GetModel().GetFiles().GetDependencies()[item.GetFile().GetName()].Add(item);

        item.SetSourceFile(GetModel().GetFiles().AddItem(item.GetSourceFile(), dryAdd));
        GetModel().GetFiles().GetDependencies()[item.GetSourceFile().GetName()].Add(item);

        item.SetTargetFile(GetModel().GetFiles().AddItem(item.GetTargetFile(), dryAdd));
        GetModel().GetFiles().GetDependencies()[item.GetTargetFile().GetName()].Add(item);

        item.SetCollection(this);

        // connects event handlers
        item.AddNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));
        item.AddFileChangedHandler(new Relation.FileChangedHandler(onFileChanged));
        item.AddSchemaChangedHandler(new Relation.SchemaChangedHandler(onSchemaChanged));
        item.AddTypeChangedHandler(new Relation.TypeChangedHandler(onTypeChanged));

        // adds to root model
        GetModel().ItemsById.Add(item.GetId(), item);

        return item;
    }

    public override bool RemoveItem(string key)
    {
        return RemoveItem(this[key]);
    }

    public override bool RemoveItem(Relation item)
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
        GetModel().GetSchemas().GetDependencies()[item.GetSchema().GetName()].Remove(item);

        // Removal mirrors attachment one record per role, so a file referenced in two roles loses
        // both of its entries, one per Remove call.
        if (item.GetLinkType() != null)
            GetModel().GetTypes().GetDependencies()[item.GetLinkType().GetTypeName()].Remove(item);

        if (item.GetSourceType() != null)
            GetModel().GetTypes().GetDependencies()[item.GetSourceType().GetTypeName()].Remove(item);

        if (item.GetTargetType() != null)
            GetModel().GetTypes().GetDependencies()[item.GetTargetType().GetTypeName()].Remove(item);

        GetModel().GetFiles().GetDependencies()[item.GetFile().GetName()].Remove(item);
        GetModel().GetFiles().GetDependencies()[item.GetSourceFile().GetName()].Remove(item);
        GetModel().GetFiles().GetDependencies()[item.GetTargetFile().GetName()].Remove(item);

        dependencies.Remove(item.GetName());
        items.Remove(item.GetName());
        // Clearing the id and the collection link allows the relation to be attached again with a
        // fresh id.
        item.SetId(null);
        item.SetCollection(null);

        // disconnects event handlers
        item.RemoveNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));
        item.RemoveFileChangedHandler(new Relation.FileChangedHandler(onFileChanged));
        item.RemoveSchemaChangedHandler(new Relation.SchemaChangedHandler(onSchemaChanged));
        item.RemoveTypeChangedHandler(new Relation.TypeChangedHandler(onTypeChanged));

        return true;
    }

    private void onNameChanged(NamedItem sender, ValueChangedEventArgs<string> e)
    {
        // Runs while sender still has its old name, which serves as the key to move. An existing
        // new name throws before the maps change.
        if (Contains(e.GetNewValue()))
            throw new ArgumentException(EncodedStrings.Get(-1168253719));

        items.Remove(sender.GetName());
        items.Add(e.GetNewValue(), (Relation)sender);

        List<ModelItem> l = dependencies[sender.GetName()];
        dependencies.Remove(sender.GetName());
        dependencies.Add(e.GetNewValue(), l);
    }

    private void onFileChanged(NamedItem sender, ValueChangedEventArgs<FileItem> e)
    {
        // Only the first matching record is removed from the old file's list, which pairs with the
        // single record added for the role that changed.
        GetModel().GetFiles().GetDependencies()[e.GetOldValue().GetName()].Remove(sender);
        e.SetNewValue(GetModel().GetFiles().AddItem(e.GetNewValue()));
        GetModel().GetFiles().GetDependencies()[e.GetNewValue().GetName()].Add(sender);
    }

    private void onSchemaChanged(NamedItem sender, ValueChangedEventArgs<Schema> e)
    {
        GetModel().GetSchemas().GetDependencies()[e.GetOldValue().GetName()].Remove(sender);
        e.SetNewValue(GetModel().GetSchemas().AddItem(e.GetNewValue()));
        GetModel().GetSchemas().GetDependencies()[e.GetNewValue().GetName()].Add(sender);
    }

    private void onTypeChanged(NamedItem sender, ValueChangedEventArgs<TypeDefinition> e)
    {
        // Null is allowed on either side because type references are optional. The old record is
        // dropped only if there was one, and a new record is added only if a type is set.
        if (e.GetOldValue() != null)
            GetModel().GetTypes().GetDependencies()[e.GetOldValue().GetTypeName()].Remove(sender);

        e.SetNewValue(GetModel().GetTypes().AddItem(e.GetNewValue()));

        if (e.GetNewValue() != null)
            GetModel().GetTypes().GetDependencies()[e.GetNewValue().GetTypeName()].Add(sender);
    }
}
