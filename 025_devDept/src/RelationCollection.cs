using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of relations.
/// </summary>
public sealed class RelationCollection : ItemCollection<RelationDefinition>
{
	#region Constructors
	internal RelationCollection(ModelContext owner) : this(owner, null) { }
	/// <summary>
	/// Relations need no bookkeeping beyond the base maps and registry.
	/// </summary>
	internal RelationCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387515570), name) { }
	#endregion

	#region Methods
	/// <summary>
	/// Finds the first relation matching the given name.
	/// </summary>
	/// <param name="name">Name to search.</param>
	/// <returns>The relation found, or null.</returns>
	public RelationDefinition FindByName(string name)
	{
		// Returns the first match in enumeration order, so when several definitions match, which
		// one is found depends on GetAll's order.
		foreach (RelationDefinition relation in GetAll())
		{
			if (relation.Matches(name))
				return relation;
		}
		return null;
	}
	/// <summary>
	/// Adds a relation to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override RelationDefinition Add9(RelationDefinition item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387502015)); }
		RelationDefinition res;
		// An existing key returns the stored definition; callers should use the returned instance,
		// not the one passed in.
		if (GetItemMap().TryGetValue(item.GetKey(), out res)) return res;

		if (hasToBePlaced || string.IsNullOrEmpty(item.GetUniqueName()))
			GetContext().RegisterName(item.GenerateUniqueName(GetContext().GetNextTicks()));

		GetItemMap().Add(item.GetKey(), item);
		GetRelationMap().Add(item.GetKey(), new RelationList());
		item.SetOwner(this);
		item.AddKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		GetContext().Registry.Add(item.GetUniqueName(), item);
		return item;
	}
	/// <summary>
	/// Removes a relation from the collection.
	/// </summary>
	/// <param name="name">Name of the relation to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove22(string name)
	{
		return Remove23(this[name]);
	}
	/// <summary>
	/// Removes a relation from the collection.
	/// </summary>
	/// <param name="item">Relation to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove23(RelationDefinition item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		if (item.IsLocked()) return false;
		// A definition still used by endpoint steps counts as referenced and cannot be removed.
		if (IsReferenced(item)) return false;

		GetContext().Registry.Remove(item.GetUniqueName());
		GetRelationMap().Remove(item.GetKey());
		GetItemMap().Remove(item.GetKey());
		item.SetUniqueName(null);
		item.SetOwner(null);
		item.RemoveKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging)); // disables event handler
		return true;
	}
	#endregion // Methods

	#region Event handlers
	/// <summary>
	/// Handles key changing events.
	/// </summary>
	private void OnKeyChanging(ModelItem item, ChangedEventArgs<string> e)
	{
		// A rename to a key that is already in use throws before either map is changed.
		if (Contains(e.GetNewValue()))
			throw new ArgumentException(StringTable.Get(387502020));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (RelationDefinition)item);
		// The relation list moves to the new key, so references recorded under the old key are
		// kept.
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	#endregion // Event handlers
} // end RelationCollection
