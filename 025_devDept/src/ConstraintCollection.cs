using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of constraints.
/// </summary>
public sealed class ConstraintCollection : ItemCollection<Constraint>
{
	#region Constructors
	internal ConstraintCollection(ModelContext owner) : this(owner, null) { }
	internal ConstraintCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387517835), name) { }
	#endregion

	#region Methods
	/// <summary>
	/// Adds a constraint to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same name.</returns>
	internal override Constraint Add4(Constraint item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387500953)); }

		// A constraint that needs a name but has none gets the prefix plus the next context
		// counter, which advances even if the add then finds a duplicate.
		if (item.RequiresName() && string.IsNullOrEmpty(item.GetConstraintName()))
		{
			string prefix = StringTable.Get(387500974);
			ModelContext context = GetContext();
			int counter = context.ConstraintCounter++;
			item.SetName(prefix + counter.ToString(), false);
		}

		Constraint res;
		// Constraints are stored by constraint name, not by GetKey, so this name is the key that
		// gets checked for duplicates.
		if (GetItemMap().TryGetValue(item.GetConstraintName(), out res)) return res;

		foreach (ConstraintMember member in item.GetMembers())
		{
			if (member.GetParent() != null && !ReferenceEquals(member.GetParent().GetOwner().GetCollection().GetContext(), GetContext()))
				throw new ArgumentException(StringTable.Get(387500981));
		}

		if (hasToBePlaced || string.IsNullOrEmpty(item.GetUniqueName()))
			GetContext().RegisterName(item.GenerateUniqueName(GetContext().GetNextTicks()));

		GetItemMap().Add(item.GetConstraintName(), item);
		GetRelationMap().Add(item.GetConstraintName(), new RelationList());
		foreach (ConstraintMember member in item.GetMembers())
		{
			if (member.GetParent() != null)
			{
				if (!ReferenceEquals(member.GetParent().GetOwner().GetCollection().GetContext(), GetContext()))
					throw new ArgumentException(StringTable.Get(387500981));
			}
			else
			{
				// A member with no parent is placed in the context's member pool.
				GetContext().GetMemberPool().Register(member);
			}
			GetRelationMap()[item.GetConstraintName()].Add((IRelated)member);
		}
		item.SetOwner(this);
		item.AddKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.AddMemberAdded(new Constraint.MemberAddedHandler(OnMemberAdded));
		item.AddMemberRemoved(new Constraint.MemberRemovedHandler(OnMemberRemoved));
		GetContext().Registry.Add(item.GetUniqueName(), item);
		return item;
	}
	/// <summary>
	/// Removes a constraint from the collection.
	/// </summary>
	/// <param name="name">Name of the constraint to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove6(string name)
	{
		return Remove7(this[name]);
	}
	/// <summary>
	/// Removes a constraint from the collection.
	/// </summary>
	/// <param name="item">Constraint to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove7(Constraint item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		// No IsReferenced check is made here, unlike the other collections, so a constraint is
		// removed whenever it is unlocked.
		if (item.IsLocked()) return false;

		foreach (ConstraintMember member in item.GetMembers())
		{
			// Each member drops the constraint before the maps are cleared.
			member.RemoveConstraint(item);
		}
		GetContext().Registry.Remove(item.GetUniqueName());
		GetRelationMap().Remove(item.GetConstraintName());
		GetItemMap().Remove(item.GetConstraintName());
		item.SetUniqueName(null);
		item.SetOwner(null);
		// disable event handlers
		item.RemoveKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.RemoveMemberAdded(new Constraint.MemberAddedHandler(OnMemberAdded));
		item.RemoveMemberRemoved(new Constraint.MemberRemovedHandler(OnMemberRemoved));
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
			throw new ArgumentException(StringTable.Get(387499493));

		GetItemMap().Remove(((Constraint)item).GetConstraintName());
		GetItemMap().Add(e.GetNewValue(), (Constraint)item);
		List<Relation> relations = GetRelationsOf(((Constraint)item).GetConstraintName());
		GetRelationMap().Remove(((Constraint)item).GetConstraintName());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	/// <summary>
	/// Handles member added events.
	/// </summary>
	private void OnMemberAdded(Constraint item, ConstraintMemberEventArgs e)
	{
		// Members added later are checked against the context the same way as in Add4.
		if (e.GetMember().GetParent() != null)
		{
			if (!ReferenceEquals(e.GetMember().GetParent().GetOwner().GetCollection().GetContext(), GetContext()))
				throw new ArgumentException(StringTable.Get(387500044));
		}
		else
		{
			GetContext().GetMemberPool().Register(e.GetMember());
		}
		GetRelationMap()[item.GetConstraintName()].Add((IRelated)e.GetMember());
	}
	/// <summary>
	/// Handles member removed events.
	/// </summary>
	private void OnMemberRemoved(Constraint item, ConstraintMemberEventArgs e)
	{
		// Removal from the relation list is the only bookkeeping; the member stays in the pool.
		GetRelationMap()[item.GetConstraintName()].Remove(e.GetMember());
	}
	#endregion // Event handlers
} // end ConstraintCollection
