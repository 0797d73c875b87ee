/*
 * Keeps the model's channels keyed by ID, each with its own relation list in Associates and its
 * name entered in the owner's Names table. Attach stores a channel and subscribes to its ID
 * changes. Remove undoes those steps only when nothing still refers to the channel. OnIdChanged
 * moves both dictionary entries to the new key while the channel stays attached.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Represents the <see cref="Channel"/> collection.
/// </summary>
public sealed class ChannelCollection : ItemCollection<Channel>
{
    #region Constructors

    internal ChannelCollection(ModelContext owner)
        : this(owner, null)
    {
    }

    internal ChannelCollection(ModelContext owner, string name)
        : base(owner, StringTable.Get(387501410), name)
    {            
    }
    
    #endregion

    #region Methods

    internal override Channel Attach(Channel item, bool isLoading)
    {
        if (item == null)
            throw new ArgumentNullException(StringTable.Get(387501432));

        // An ID already present returns the stored instance rather than the argument, so attaching
        // the same channel twice adds nothing.
        if (Contents.TryGetValue(item.ID, out Channel item2))
            return item2;

        if (isLoading || string.IsNullOrEmpty(item.Name))
            Owner.TableIndex(item.GetNextFreeName(Owner.NameSystem));

        Contents.Add(item.ID, item);
        Associates.Add(item.ID, new RelationList());
        item.Owner = this;

        // Remove later detaches this handler with a new delegate, which works because delegates
        // compare equal by target and method.
        item.IdChanged += new ModelItem.ChangeHandler(OnIdChanged);

        Owner.Names.Add(item.Name, item);
        return item;
    }

    /// <summary>
    /// Parameter validation inside.
    /// </summary>
    public override bool Remove(string name)
    {
        // If the indexer yields null for an unknown name, the overload below returns false.
        return Remove(this[name]);
    }

    /// <summary>
    /// Parameter validation inside.
    /// </summary>
    public override bool Remove(Channel channel)
    {
        if (channel == null)
            return false;

        if (!Contains(channel))
            return false;

        if (channel.IsReferenced)
            return false;

        if (IsInUse(channel))
            return false;

        // The Names entry is removed by name here, before the name is cleared below.
        Owner.Names.Remove(channel.Name);
        Associates.Remove(channel.ID);
        Contents.Remove(channel.ID);

        channel.Name = null;
        channel.Owner = null;

        channel.IdChanged -= new ModelItem.ChangeHandler(OnIdChanged);

        return true;
    }

    private void OnIdChanged(ModelItem sender, ChangedEventArgs<string> e)
    {
        // The check runs before any change, so a clash leaves both dictionaries as they were.
        if (Contains(e.NewValue))
            throw new ArgumentException(StringTable.Get(387501453));

        // This handler uses sender.ID as the old key, so it depends on the event being raised
        // before the channel's ID is replaced.
        Contents.Remove(sender.ID);
        Contents.Add(e.NewValue, (Channel)sender);

        List<Relation> relations = GetRelations(sender.ID);
        Associates.Remove(sender.ID);
        Associates.Add(e.NewValue, new RelationList());
        Associates[e.NewValue].Add(relations);
    }

    #endregion
}
