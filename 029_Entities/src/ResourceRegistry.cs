/// <summary>
/// Keeps CacheItem entries in two dictionaries keyed by aqea(): one maps each key to its item, the
/// other to a list of byu entries. Each item is also entered by name in aqoh().xwb. AddItem
/// registers an item and subscribes OnItemRenamed to it. Remove undoes those steps only when the
/// item's byu list is empty and aqec() is false. OnItemRenamed moves both dictionary entries to the
/// new key.
/// </summary>
public sealed class ResourceRegistry : NodeStore<CacheItem>
{
    internal ResourceRegistry(NodeContext context)
        : this(context, null)
    {
    }

    internal ResourceRegistry(NodeContext context, string name)
        :
        base(context, MessageCatalog.vgo(-1628056150), name)
    {
    }

    internal override CacheItem AddItem(CacheItem item, bool rename)
    {
        if (item == null)
        {
            throw new System.ArgumentNullException(MessageCatalog.vgo(-1628056256));
        }

        CacheItem existing;
        // When the key is already present, the stored item is returned and the argument is not
        // registered.
        if (aqob.TryGetValue(item.aqea(), out existing))
        {
            return existing;
        }

        // Renaming runs when the caller asks for it or when the item has no name yet.
        if (rename|| string.IsNullOrEmpty(item.aern()))
        {
            aqoh().xxa(item.__n8be0948bf3ca44aa6ac93ec0(aqoh().xwz()));
        }

        aqob.Add(item.aqea(), item);
        aqoc.Add(item.aqea(), new System.Collections.Generic.List<byu>());
        item.abzf(this);
        item.aqdy(new NamedItem2.RenameHandler(OnItemRenamed));
        aqoh().xwb.Add(item.aern(), item);
        return item;
    }

    public override bool Remove(string name)
    {
        return Remove(this[name]);
    }

    public override bool Remove(CacheItem item)
    {
        if (item == null)
        {
            return false;
        }

        if (!aqol(item))
        {
            return false;
        }

        if (item.aqec())
        {
            return false;
        }

        // An item whose byu list still holds entries stays registered.
        if (aqoc[item.aqea()].Count != 0)
        {
            return false;
        }

        aqoh().xwb.Remove(item.aern());
        aqoc.Remove(item.aqea());
        aqob.Remove(item.aqea());
        item.aqdz(new NamedItem2.RenameHandler(OnItemRenamed));
        item.aero(null);
        item.abzf(null);
        return true;
    }

    /// <summary>
    /// Throws when the new key is already in use, before either dictionary is changed.
    /// </summary>
    private void OnItemRenamed(NamedItem2 sender, RenameEventArgs<string> e)
    {
        if (aqol(e.axtq()))
        {
            throw new System.ArgumentException(MessageCatalog.vgo(-1628056241));
        }

        // Both dictionaries move their entry from sender.aqea() to e.axtq(), and the same byu list
        // object is kept.
        aqob.Remove(sender.aqea());
        aqob.Add(e.axtq(), (CacheItem)sender);
        System.Collections.Generic.List<byu> users = aqoc[sender.aqea()];
        aqoc.Remove(sender.aqea());
        aqoc.Add(e.axtq(), users);
    }
}
