/*
 * Keeps the model's nodes keyed by ID, with a relation list per node and each name entered in the
 * owner's Names table. Attach adds a node, or returns the one already stored under that ID. Remove
 * refuses nodes that are referenced or in use. OnIdChanged moves both dictionary entries to a
 * node's new ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents the <see cref="Node"/> collection.
/// </summary>
public sealed class NodeCollection : ItemCollection<Node>
{
    #region Constructors

    internal NodeCollection(ModelContext owner)
        : this(owner, null)
    {
    }

    internal NodeCollection(ModelContext owner, string name)
        : base(owner, StringTable.Get(387515590), name)
    {
    }

    #endregion

    #region Methods

    #region Internal

    /// <summary>
    /// Parameter validation inside.
    /// </summary>
    internal override Node Attach(Node item, bool isLoading)
    {
        if (item == null)
            throw new ArgumentNullException(StringTable.Get(387499942));

        // An existing ID yields the stored node rather than the argument.
        if (Contents.TryGetValue(item.ID, out Node item2))
            return item2;

        // When loading, or when the node has no name, the node's next free name from the owner's
        // name system is passed to the owner's TableIndex before the node is stored.
        if (isLoading || string.IsNullOrEmpty(item.Name))
            Owner.TableIndex(item.GetNextFreeName(Owner.NameSystem));

        Contents.Add(item.ID, item);
        Associates.Add(item.ID, new RelationList());
        item.Owner = this;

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
    public override bool Remove(Node node)
    {            
        // Each failed check returns false and leaves the node, its name and its handler in place.
        if (node == null)
            return false;
        
        if (!Contains(node))
            return false;
        
        if (node.IsReferenced)
            return false;

        if (IsInUse(node))
            return false;
        
        // The Names entry is removed by name before node.Name is cleared below.
        Owner.Names.Remove(node.Name);
        Associates.Remove(node.ID);
        Contents.Remove(node.ID);

        node.Name = null;
        node.Owner = null;            
        
        node.IdChanged -= new ModelItem.ChangeHandler(OnIdChanged);
        
        return true;
    }

    #endregion

    #region Private

    private void OnIdChanged(ModelItem sender, ChangedEventArgs<string> e)
    {
        // The check runs before any mutation, so a clashing ID leaves Contents and Associates
        // unchanged.
        if (Contains(e.NewValue))
            throw new ArgumentException(StringTable.Get(387499947));

        Contents.Remove(sender.ID);
        Contents.Add(e.NewValue, (Node)sender);

        // ToList copies the relations before the old entry is removed, so they carry over into the
        // new list under e.NewValue.
        List<Relation> relations = Associates[sender.ID].ToList();
        Associates.Remove(sender.ID);
        Associates.Add(e.NewValue, new RelationList());
        Associates[e.NewValue].Add(relations);
    }

    #endregion

    #endregion
}
