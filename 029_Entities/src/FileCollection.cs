/*
 * Keeps the model's files keyed by name and keeps the model's cross-references in step as files
 * enter, leave or change. ReadFileLines, ImportFileList and ImportFile resolve a path through the
 * model's path resolver and read through FileItem. ImportFile either adds a newly loaded file or,
 * with overwrite, copies its content and entries into the file already registered under that name.
 * AttachItem registers each schema and source entry with the model's schema and source
 * collections, records the file as a dependent there, then indexes the file, gives it an empty
 * dependents list, hooks its change events and adds it to the model's id map. The event handlers
 * keep those dependents lists and the name keys current, and RemoveItem refuses while anything
 * still depends on the file.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Defines a collection of files.
/// </summary>
public sealed class FileCollection : ElementCollection<FileItem>
{
    internal FileCollection(ModelElement owner) : this(owner, null) { }

    internal FileCollection(ModelElement owner, string elementName) : base(owner, EncodedStrings.Get(-1168499462), elementName) { }

    public List<string> ReadFileLines(string path)
    {
        // A null or empty resolved path counts as not found, and the exception carries the
        // caller's original path, not the resolved one.
        string resolvedPath = GetModel().GetPathResolver().Resolve(path);
        if (string.IsNullOrEmpty(resolvedPath))
            throw new FileNotFoundException(EncodedStrings.Get(-1168256702), path);

        return FileItem.ReadLines(resolvedPath);
    }

    public void ImportFileList(string path, bool overwrite)
    {
        string resolvedPath = GetModel().GetPathResolver().Resolve(path);
        if (string.IsNullOrEmpty(resolvedPath))
            throw new FileNotFoundException(EncodedStrings.Get(-1168256657), path);

        // Each line of the list file is taken as a file name and imported against the resolved
        // list path. ImportFile's boolean result is ignored, so names that fail to load or already
        // exist without overwrite are passed over without notice.
        foreach (string name in FileItem.ReadLines(resolvedPath))
            ImportFile(resolvedPath, name, overwrite);
    }

    public bool ImportFile(string path, string name, bool overwrite)
    {
        string resolvedPath = GetModel().GetPathResolver().Resolve(path);
        if (string.IsNullOrEmpty(resolvedPath))
            throw new FileNotFoundException(EncodedStrings.Get(-1168256657), path);

        // A null from FileItem.Load makes the import return false without touching the collection.
        FileItem file = FileItem.Load(resolvedPath, name);
        if (file == null)
            return false;

        FileItem existing;
        // The lookup uses the loaded item's name, not the path, so two paths that yield the same
        // name collide here.
        if (TryGetItem(file.GetName(), out existing))
        {
            if (!overwrite)
                return false;

            // Overwrite updates the registered instance in place, so its id, collection link and
            // handlers stay as they are. Its entries are cleared and then refilled from the loaded
            // file.
            existing.SetContent(file.GetContent());
            existing.GetEntries().Clear();
            existing.GetEntries().AddRange(file.GetEntries());
            return true;
        }

        AddItem(file);
        return true;
    }

    public void SaveAll(string path, bool overwrite)
    {
        // With overwrite the target file is deleted first. Each file that is not read-only then
        // saves to the same path in the dictionary's enumeration order, and read-only files are
        // skipped.
        if (overwrite)
            File.Delete(path);

        foreach (FileItem file in items.Values)
        {
            if (!file.IsReadOnly())
                file.Save(path);
        }
    }

    /// <summary>
    /// When the name is already taken, the registered instance is returned and the argument is
    /// ignored. Callers must therefore keep the returned item as the canonical one.
    /// </summary>
    internal override FileItem AttachItem(FileItem item, bool dryAdd)
    {
        if (item == null)
            throw new ArgumentNullException(EncodedStrings.Get(-1168256620));

        FileItem existing;
        if (items.TryGetValue(item.GetName(), out existing))
            return existing;

        // A dry add, or an item with no id, draws an id from the model-wide counter. AssignId
        // returns the counter value to store back.
        if (dryAdd || string.IsNullOrEmpty(item.GetId()))
            GetModel().SetIdCounter(item.AssignId(GetModel().GetIdCounter()));

        // adds refs
        foreach (FileEntry entry in item.GetEntries())
        {
            if (entry.GetKind() == FileEntryKind.Schema)
            {
                SchemaEntry schemaEntry = (SchemaEntry)entry;
                // The schemas collection's AddItem returns the canonical schema for that name,
                // which replaces the entry's own reference so all files share one instance. This
                // file is then listed among that schema's dependents.
                schemaEntry.SetSchema(GetModel().GetSchemas().AddItem(schemaEntry.GetSchema()));
                GetModel().GetSchemas().GetDependencies()[schemaEntry.GetSchema().GetName()].Add(item);
            }

            if (entry.GetKind() == FileEntryKind.Source)
            {
                SourceEntry sourceEntry = (SourceEntry)entry;
                sourceEntry.SetSource(GetModel().GetSources().AddItem(sourceEntry.GetSource()));
                GetModel().GetSources().GetDependencies()[sourceEntry.GetSource().GetName()].Add(item);

                // A source entry whose key is missing from its canonical source makes AttachItem
                // throw ArgumentException before the file is indexed.
                if (!sourceEntry.GetSource().ContainsKey(sourceEntry.GetSourceKey()))
                    throw new ArgumentException(EncodedStrings.Get(-1168256615), EncodedStrings.Get(-1168255482));
            }
        }

        // The item map and the dependents map use the same name key, which onNameChanged later
        // moves in both.
        items.Add(item.GetName(), item);

        dependencies.Add(item.GetName(), new List<ModelItem>());

        item.SetCollection(this);

        // connects event handlers
        item.AddNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));
        item.AddEntryAddedHandler(new FileItem.EntryAddedHandler(onEntryAdded));
        item.AddEntryRemovedHandler(new FileItem.EntryRemovedHandler(onEntryRemoved));
        item.AddSchemaChangedHandler(new FileItem.SchemaChangedHandler(onSchemaChanged));

        // adds to root model
        GetModel().ItemsById.Add(item.GetId(), item);

        return item;
    }

    public override bool RemoveItem(string key)
    {
        return RemoveItem(this[key]);
    }

    public override bool RemoveItem(FileItem item)
    {
        if (item == null)
            return false;

        if (!Contains(item))
            return false;

        if (item.IsReadOnly())
            return false;

        if (dependencies[item.GetName()].Count != 0)
            return false; // only unreferenced items can be removed

        // The entries are snapshotted into an array so RemoveRange is not handed the live list it
        // is emptying.
        FileEntry[] entries = new FileEntry[item.GetEntries().Count];
        item.GetEntries().CopyTo(entries, 0);
        item.GetEntries().RemoveRange(entries);

        // removes from root model
        GetModel().ItemsById.Remove(item.GetId());

        // removes refs
        dependencies.Remove(item.GetName());
        items.Remove(item.GetName());
        // Clearing the id and the collection link lets the file be attached again later, since
        // AttachItem assigns an id when none is present.
        item.SetId(null);
        item.SetCollection(null);

        // disconnects event handler
        item.RemoveNameChangedHandler(new NamedItem.NameChangedHandler(onNameChanged));

        return true;
    }

    private void onNameChanged(NamedItem sender, ValueChangedEventArgs<string> e)
    {
        // Runs before the rename takes effect, because sender.GetName() must still return the old
        // key for both maps to be rekeyed. A new name already in use throws and leaves both maps
        // unchanged.
        if (Contains(e.GetNewValue()))
            throw new ArgumentException(EncodedStrings.Get(-1168255477));

        items.Remove(sender.GetName());
        items.Add(e.GetNewValue(), (FileItem)sender);

        List<ModelItem> l = dependencies[sender.GetName()];
        dependencies.Remove(sender.GetName());
        dependencies.Add(e.GetNewValue(), l);
    }

    private void onEntryAdded(FileItem sender, FileEntryEventArgs e)
    {
        // Repeats AttachItem's per-entry registration for entries added after the file was
        // attached. Source entries are recorded under their source key.
        if (e.GetEntry().GetKind() == FileEntryKind.Schema)
        {
            SchemaEntry schemaEntry = (SchemaEntry)e.GetEntry();
            schemaEntry.SetSchema(GetModel().GetSchemas().AddItem(schemaEntry.GetSchema()));
            GetModel().GetSchemas().GetDependencies()[schemaEntry.GetSchema().GetName()].Add(sender);
        }

        if (e.GetEntry().GetKind() == FileEntryKind.Source)
        {
            SourceEntry sourceEntry = (SourceEntry)e.GetEntry();
            sourceEntry.SetSource(GetModel().GetSources().AddItem(sourceEntry.GetSource()));
            GetModel().GetSources().GetDependencies()[sourceEntry.GetSourceKey()].Add(sender);
        }
    }

    /// <summary>
    /// Undoes the dependent record made by onEntryAdded. The entry keeps its canonical reference.
    /// </summary>
    private void onEntryRemoved(FileItem sender, FileEntryEventArgs e)
    {
        if (e.GetEntry().GetKind() == FileEntryKind.Schema)
            GetModel().GetSchemas().GetDependencies()[((SchemaEntry)e.GetEntry()).GetSchema().GetName()].Remove(sender);

        if (e.GetEntry().GetKind() == FileEntryKind.Source)
            GetModel().GetSources().GetDependencies()[((SourceEntry)e.GetEntry()).GetSourceKey()].Remove(sender);
    }

    /// <summary>
    /// Moves the file from the old schema's dependents to the new schema's. SetNewValue passes the
    /// canonical instance back through the event args, so the file stores the shared schema and not
    /// the one handed in.
    /// </summary>
    private void onSchemaChanged(FileItem sender, ValueChangedEventArgs<Schema> e)
    {
        GetModel().GetSchemas().GetDependencies()[e.GetOldValue().GetName()].Remove(sender);
        e.SetNewValue(GetModel().GetSchemas().AddItem(e.GetNewValue()));
        GetModel().GetSchemas().GetDependencies()[e.GetNewValue().GetName()].Add(sender);
    }
}
