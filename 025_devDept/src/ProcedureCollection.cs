using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of procedures.
/// </summary>
public sealed class ProcedureCollection : ItemCollection<Procedure>
{
	#region Constructors
	internal ProcedureCollection(ModelContext owner) : this(owner, null) { }
	/// <summary>
	/// Procedures only take part in the shared name, registry and relation-map bookkeeping.
	/// </summary>
	internal ProcedureCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387518308), name) { }
	#endregion

	#region Methods
	/// <summary>
	/// Adds a procedure to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override Procedure Add5(Procedure item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387501236)); }
		Procedure res;
		// A duplicate key returns the stored procedure, which should be used in place of the
		// argument.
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
	/// Removes a procedure from the collection.
	/// </summary>
	/// <param name="name">Name of the procedure to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove8(string name)
	{
		return Remove9(this[name]);
	}
	/// <summary>
	/// Removes a procedure from the collection.
	/// </summary>
	/// <param name="item">Procedure to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove9(Procedure item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		if (item.IsLocked()) return false;
		// A referenced procedure stays, and the method reports false.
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
		// A rename onto an existing key throws before any map changes.
		if (Contains(e.GetNewValue()))
			throw new ArgumentException(StringTable.Get(387501241));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (Procedure)item);
		// The relations move from the old key to the new one.
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	#endregion // Event handlers
} // end ProcedureCollection
