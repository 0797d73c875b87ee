using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of triggers.
/// </summary>
public sealed class TriggerCollection : ItemCollection<Trigger>
{
	#region Constructors
	internal TriggerCollection(ModelContext owner) : this(owner, null) { }
	internal TriggerCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387517868), name) { }
	#endregion

	#region Methods
	/// <summary>
	/// Adds a trigger to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override Trigger Add3(Trigger item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387501763)); }
		Trigger res;
		if (GetItemMap().TryGetValue(item.GetKey(), out res)) return res;

		if (hasToBePlaced || string.IsNullOrEmpty(item.GetUniqueName()))
			GetContext().RegisterName(item.GenerateUniqueName(GetContext().GetNextTicks()));

		GetItemMap().Add(item.GetKey(), item);
		GetRelationMap().Add(item.GetKey(), new RelationList());
		// Each binding is switched to the stored endpoint, and the trigger is recorded as
		// referencing it; a trigger with several bindings is recorded once per binding.
		foreach (TriggerBinding binding in item.GetBindings())
		{
			binding.SetEndpoint(GetContext().GetEndpoints().AddItem(binding.GetEndpoint()));
			GetContext().GetEndpoints().GetRelationMap()[binding.GetEndpoint().GetKey()].Add((IRelated)item);
		}
		item.SetOwner(this);
		item.AddKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.AddBindingAdded(new Trigger.BindingAddedHandler(OnBindingAdded));
		item.AddBindingRemoved(new Trigger.BindingRemovedHandler(OnBindingRemoved));
		// The binding and endpoint events keep the endpoint relation lists in step with the
		// bindings after the trigger is added.
		item.AddEndpointChanging(new Trigger.EndpointChangeHandler(OnEndpointChanging));
		GetContext().Registry.Add(item.GetUniqueName(), item);
		return item;
	}
	/// <summary>
	/// Removes a trigger from the collection.
	/// </summary>
	/// <param name="name">Name of the trigger to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove4(string name)
	{
		return Remove5(this[name]);
	}
	/// <summary>
	/// Removes a trigger from the collection.
	/// </summary>
	/// <param name="item">Trigger to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove5(Trigger item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		if (item.IsLocked()) return false;
		if (IsReferenced(item)) return false;

		// The trigger is taken off every binding's endpoint list so those endpoints no longer
		// count it as a reference.
		foreach (TriggerBinding binding in item.GetBindings())
		{
			GetContext().GetEndpoints().GetRelationMap()[binding.GetEndpoint().GetKey()].Remove(item);
		}
		GetContext().Registry.Remove(item.GetUniqueName());
		GetRelationMap().Remove(item.GetKey());
		GetItemMap().Remove(item.GetKey());
		item.SetUniqueName(null);
		item.SetOwner(null);
		// disable event handlers
		item.RemoveKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.RemoveBindingAdded(new Trigger.BindingAddedHandler(OnBindingAdded));
		item.RemoveBindingRemoved(new Trigger.BindingRemovedHandler(OnBindingRemoved));
		item.RemoveEndpointChanging(new Trigger.EndpointChangeHandler(OnEndpointChanging));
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
			throw new ArgumentException(StringTable.Get(387501768));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (Trigger)item);
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	/// <summary>
	/// Handles endpoint changing events.
	/// </summary>
	private void OnEndpointChanging(Trigger item, ChangedEventArgs<Endpoint> e)
	{
		// The old endpoint's list loses the trigger and the new one gains it. The new value is
		// swapped for the stored instance.
		GetContext().GetEndpoints().GetRelationMap()[e.GetOldValue().GetKey()].Remove(item);
		e.SetNewValue(GetContext().GetEndpoints().AddItem(e.GetNewValue()));
		GetContext().GetEndpoints().GetRelationMap()[e.GetNewValue().GetKey()].Add((IRelated)item);
	}
	/// <summary>
	/// Handles binding added events.
	/// </summary>
	private void OnBindingAdded(Trigger item, TriggerBindingEventArgs e)
	{
		// A binding added later goes through the same switch to the stored endpoint as bindings
		// present when the trigger was added.
		e.GetBinding().SetEndpoint(GetContext().GetEndpoints().AddItem(e.GetBinding().GetEndpoint()));
		GetContext().GetEndpoints().GetRelationMap()[e.GetBinding().GetEndpoint().GetKey()].Add((IRelated)item);
	}
	/// <summary>
	/// Handles binding removed events.
	/// </summary>
	private void OnBindingRemoved(Trigger item, TriggerBindingEventArgs e)
	{
		// Only one entry per call is removed, which matches the one entry per binding added
		// earlier.
		GetContext().GetEndpoints().GetRelationMap()[e.GetBinding().GetEndpoint().GetKey()].Remove(item);
	}
	#endregion // Event handlers
} // end TriggerCollection
