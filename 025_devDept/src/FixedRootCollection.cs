/*
 * Holds exactly one root element, which the constructor creates and registers. Every later Attach
 * or Remove on these overrides throws ArgumentException, so through them the collection cannot
 * gain or lose elements.
 */
using System;

/// <summary>
/// Represents the <see cref="RootElement"/> collection.
/// </summary>
public sealed class FixedRootCollection : ItemCollection<RootElement>
{        
    #region Constructors

    internal FixedRootCollection(ModelContext owner)
        : this(owner, null)
    {
    }

    internal FixedRootCollection(ModelContext owner, string name)
        : base(owner, StringTable.Get(387515618), name)
    { 
        // Registers the root directly, because Attach here throws. This covers its name, its Names
        // entry, its Contents entry, its relation list and its owner.
        RootElement root = RootElement.Create();
        Owner.TableIndex(root.GetNextFreeName(Owner.NameSystem));
        Owner.Names.Add(root.Name, root);
        Contents.Add(root.ID, root);
        Associates.Add(root.ID, new RelationList());
        root.Owner = this;
    }
    
    #endregion

    #region Methods

    public override bool Remove(string name)
    {
        throw new ArgumentException(StringTable.Get(387502772), StringTable.Get(387502816));
    }

    internal override RootElement Attach(RootElement item, bool isLoading)
    {
        throw new ArgumentException(StringTable.Get(387502658), StringTable.Get(387502767));
    }

    public override bool Remove(RootElement item)
    {
        throw new ArgumentException(StringTable.Get(387502772), StringTable.Get(387502837));
    }

    #endregion
}
