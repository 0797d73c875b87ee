using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of columns.
/// </summary>
public sealed class ColumnCollection : ItemCollection<Column>
{
	#region Constructors
	internal ColumnCollection(ModelContext owner) : this(owner, null) { }
	internal ColumnCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387515614), name)
	{
		// Each column collection owns its own table collection, built on the same context.
		tables = new TableCollection(owner);
	}
	#endregion

	#region Declarations
	private TableCollection tables;
	#endregion

	#region Methods
	/// <summary>
	/// Gets the tables built on these columns.
	/// </summary>
	public TableCollection GetTableCollection()
	{
		return tables;
	}
	/// <summary>
	/// Adds a column to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override Column Add8(Column item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387500424)); }
		Column res;
		// On a duplicate key the stored column is returned and the endpoint bookkeeping below is
		// skipped.
		if (GetItemMap().TryGetValue(item.GetKey(), out res)) return res;

		if (hasToBePlaced || string.IsNullOrEmpty(item.GetUniqueName()))
			GetContext().RegisterName(item.GenerateUniqueName(GetContext().GetNextTicks()));

		GetItemMap().Add(item.GetKey(), item);
		GetRelationMap().Add(item.GetKey(), new RelationList());
		// The column is switched to the endpoint instance the model stores, so equal endpoints
		// share one instance.
		item.SetEndpoint(GetContext().GetEndpoints().AddItem(item.GetEndpoint()));
		// This records the column under its endpoint, so the endpoint counts as referenced while
		// the column exists.
		GetContext().GetEndpoints().GetRelationMap()[item.GetEndpoint().GetKey()].Add((IRelated)item);
		item.SetOwner(this);
		item.AddKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.AddEndpointChanging(new Column.EndpointChangeHandler(OnEndpointChanging));
		GetContext().Registry.Add(item.GetUniqueName(), item);
		return item;
	}
	/// <summary>
	/// Removes a column from the collection.
	/// </summary>
	/// <param name="name">Name of the column to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove20(string name)
	{
		return Remove21(this[name]);
	}
	/// <summary>
	/// Removes a column from the collection.
	/// </summary>
	/// <param name="item">Column to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove21(Column item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		if (item.IsLocked()) return false;
		if (IsReferenced(item)) return false;

		// The column is taken off its endpoint's relation list before being unregistered, so the
		// endpoint can be removed later.
		GetContext().GetEndpoints().GetRelationMap()[item.GetEndpoint().GetKey()].Remove(item);
		GetContext().Registry.Remove(item.GetUniqueName());
		GetRelationMap().Remove(item.GetKey());
		GetItemMap().Remove(item.GetKey());
		item.SetUniqueName(null);
		item.SetOwner(null);
		// disable event handlers
		item.RemoveKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.RemoveEndpointChanging(new Column.EndpointChangeHandler(OnEndpointChanging));
		return true;
	}
	#endregion // Methods

	#region Event handlers
	/// <summary>
	/// Handles key changing events.
	/// </summary>
	private void OnKeyChanging(ModelItem item, ChangedEventArgs<string> e)
	{
		if (Contains(e.GetNewValue()))
			throw new ArgumentException(StringTable.Get(387500369));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (Column)item);
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	/// <summary>
	/// Handles endpoint changing events.
	/// </summary>
	private void OnEndpointChanging(ModelItem item, ChangedEventArgs<Endpoint> e)
	{
		// The column moves from the old endpoint's list to the new one's. The new value is
		// replaced by the stored instance, so the column keeps that one.
		GetContext().GetEndpoints().GetRelationMap()[e.GetOldValue().GetKey()].Remove(item);
		e.SetNewValue(GetContext().GetEndpoints().AddItem(e.GetNewValue()));
		GetContext().GetEndpoints().GetRelationMap()[e.GetNewValue().GetKey()].Add((IRelated)item);
	}
	#endregion // Event handlers
} // end ColumnCollection
