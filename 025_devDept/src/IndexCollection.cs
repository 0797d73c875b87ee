using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of indexes.
/// </summary>
public sealed class IndexCollection : ItemCollection<TableIndex>
{
	#region Constructors
	internal IndexCollection(ModelContext owner) : this(owner, null) { }
	/// <summary>
	/// Indexes keep only their item map, relation map and registry entry, with no cross-collection
	/// references.
	/// </summary>
	internal IndexCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387501298), name) { }
	#endregion

	#region Methods
	/// <summary>
	/// Adds an index to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override TableIndex Add2(TableIndex item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387501320)); }
		TableIndex res;
		// A duplicate key returns the stored index unchanged, so adding the same key twice is
		// harmless.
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
	/// Removes an index from the collection.
	/// </summary>
	/// <param name="name">Name of the index to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove2(string name)
	{
		return Remove3(this[name]);
	}
	/// <summary>
	/// Removes an index from the collection.
	/// </summary>
	/// <param name="item">Index to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove3(TableIndex item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		if (item.IsLocked()) return false;
		// A referenced index stays in place, and the false result is the only sign of it.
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
		// A rename to a key already present throws before anything changes.
		if (Contains(e.GetNewValue()))
			throw new ArgumentException(StringTable.Get(387501341));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (TableIndex)item);
		// The relations are captured under the old key before the entry is removed, then moved
		// under the new key.
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	#endregion // Event handlers
} // end IndexCollection
