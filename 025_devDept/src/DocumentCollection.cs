using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Represents the collection of endpoints loaded from documents.
/// </summary>
public sealed class DocumentCollection : ItemCollection<Endpoint>
{
	#region Constructors
	internal DocumentCollection(ModelContext owner) : this(owner, null) { }
	internal DocumentCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387515594), name) { }
	#endregion

	#region Methods
	/// <summary>
	/// Reads the endpoint names stored in a file.
	/// </summary>
	/// <param name="path">File to read.</param>
	/// <returns>The names found.</returns>
	public List<string> LoadLines(string path)
	{
		// An empty resolved path means the file was not found, and that is reported with the
		// original path.
		string resolvedPath = GetContext().GetFileResolver().ResolvePath(path);
		if (string.IsNullOrEmpty(resolvedPath))
		{
			throw new FileNotFoundException(StringTable.Get(387501621), path);
		}
		return Endpoint.ReadNames(resolvedPath);
	}
	/// <summary>
	/// Imports all the endpoints stored in a file.
	/// </summary>
	/// <param name="path">File to read.</param>
	/// <param name="overwrite">True to replace endpoints with the same name.</param>
	public void ImportFiles(string path, bool overwrite)
	{
		string resolvedPath = GetContext().GetFileResolver().ResolvePath(path);
		if (string.IsNullOrEmpty(resolvedPath))
		{
			throw new FileNotFoundException(StringTable.Get(387501650), path);
		}
		// Each name resolves the path again inside ImportFile; the already resolved path is passed
		// so it resolves to itself.
		foreach (string name in Endpoint.ReadNames(resolvedPath))
		{
			ImportFile(resolvedPath, name, overwrite);
		}
	}
	/// <summary>
	/// Imports one endpoint stored in a file.
	/// </summary>
	/// <param name="path">File to read.</param>
	/// <param name="name">Name of the endpoint.</param>
	/// <param name="overwrite">True to replace an endpoint with the same name.</param>
	/// <returns>True if the endpoint was added or replaced.</returns>
	public bool ImportFile(string path, string name, bool overwrite)
	{
		string resolvedPath = GetContext().GetFileResolver().ResolvePath(path);
		if (string.IsNullOrEmpty(resolvedPath))
		{
			throw new FileNotFoundException(StringTable.Get(387501650), path);
		}
		Endpoint loaded = Endpoint.Load(resolvedPath, name);
		if (loaded == null)
			return false;

		Endpoint existing;
		// On overwrite the existing endpoint is updated in place, so references to it stay valid.
		// The copied steps do not pass through Add6's group and relation bookkeeping unless the
		// step list raises its events.
		if (TryGetItem(loaded.GetKey(), out existing))
		{
			if (!overwrite)
				return false;
			existing.SetDefinition(loaded.GetDefinition());
			existing.GetSteps().Clear();
			existing.GetSteps().AddRange(loaded.GetSteps());
			return true;
		}
		AddItem(loaded);
		return true;
	}
	/// <summary>
	/// Detaches a source file from the unlocked endpoints.
	/// </summary>
	/// <param name="path">Source file.</param>
	/// <param name="deleteFile">True to delete the file too.</param>
	public void RemoveSourceFile(string path, bool deleteFile)
	{
		// The file is deleted before the endpoints are detached, so a failed delete throws and
		// leaves every endpoint still attached.
		if (deleteFile)
		{
			File.Delete(path);
		}
		foreach (Endpoint endpoint in GetItemMap().Values)
		{
			// Locked endpoints keep the source.
			if (!endpoint.IsLocked())
				endpoint.RemoveSource(path);
		}
	}
	/// <summary>
	/// Adds an endpoint to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override Endpoint Add6(Endpoint item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387501691)); }
		GroupStep groupStep;
		RelationStep relationStep;
		Endpoint res;
		// On a duplicate key the stored endpoint is returned before any step is registered.
		if (GetItemMap().TryGetValue(item.GetKey(), out res)) return res;

		if (hasToBePlaced || string.IsNullOrEmpty(item.GetUniqueName()))
			GetContext().RegisterName(item.GenerateUniqueName(GetContext().GetNextTicks()));

		foreach (Step step in item.GetSteps())
		{
			if (step.GetKind() == StepKind.Group)
			{
				groupStep = (GroupStep)step;
				groupStep.SetGroup(GetContext().GetGroups().AddItem(groupStep.GetGroup()));
				// The endpoint is recorded once per step, so removing a step removes one entry.
				GetContext().GetGroups().GetRelationMap()[groupStep.GetGroup().GetKey()].Add((IRelated)item);
			}
			if (step.GetKind() == StepKind.Relation)
			{
				relationStep = (RelationStep)step;
				relationStep.SetRelation(GetContext().GetRelationCollection().AddItem(relationStep.GetRelation()));
				GetContext().GetRelationCollection().GetRelationMap()[relationStep.GetRelation().GetKey()].Add((IRelated)item);
			}
		}
		GetItemMap().Add(item.GetKey(), item);
		GetRelationMap().Add(item.GetKey(), new RelationList());
		item.SetOwner(this);
		item.AddKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.AddStepAdded(new Endpoint.StepAddedHandler(OnStepAdded));
		item.AddStepRemoved(new Endpoint.StepRemovedHandler(OnStepRemoved));
		item.AddGroupChanging(new Endpoint.GroupChangeHandler(OnGroupChanging));
		item.AddRelationChanging(new Endpoint.RelationChangeHandler(OnRelationChanging));
		GetContext().Registry.Add(item.GetUniqueName(), item);
		return item;
	}
	/// <summary>
	/// Removes an endpoint from the collection.
	/// </summary>
	/// <param name="name">Name of the endpoint to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove10(string name)
	{
		return Remove11(this[name]);
	}
	/// <summary>
	/// Removes an endpoint from the collection.
	/// </summary>
	/// <param name="item">Endpoint to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove11(Endpoint item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		if (item.IsLocked()) return false;
		if (IsReferenced(item)) return false;

		// The steps are copied so the removal can list them while the live list changes. Removal
		// goes through the step events, which clear the group and relation references.
		Step[] steps = new Step[item.GetSteps().Count];
		item.GetSteps().CopyTo(steps, 0);
		item.GetSteps().RemoveRange(steps);
		GetContext().Registry.Remove(item.GetUniqueName());
		GetRelationMap().Remove(item.GetKey());
		GetItemMap().Remove(item.GetKey());
		item.SetUniqueName(null);
		item.SetOwner(null);
		// disable event handlers
		item.RemoveKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		item.RemoveStepAdded(new Endpoint.StepAddedHandler(OnStepAdded));
		item.RemoveStepRemoved(new Endpoint.StepRemovedHandler(OnStepRemoved));
		item.RemoveGroupChanging(new Endpoint.GroupChangeHandler(OnGroupChanging));
		item.RemoveRelationChanging(new Endpoint.RelationChangeHandler(OnRelationChanging));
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
			throw new ArgumentException(StringTable.Get(387501696));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (Endpoint)item);
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	/// <summary>
	/// Handles step added events.
	/// </summary>
	private void OnStepAdded(Endpoint item, StepEventArgs e)
	{
		if (e.GetStep().GetKind() == StepKind.Group)
		{
			GroupStep groupStep = (GroupStep)e.GetStep();
			groupStep.SetGroup(GetContext().GetGroups().AddItem(groupStep.GetGroup()));
			GetContext().GetGroups().GetRelationMap()[groupStep.GetGroup().GetKey()].Add((IRelated)item);
		}
		if (e.GetStep().GetKind() == StepKind.Relation)
		{
			RelationStep relationStep = (RelationStep)e.GetStep();
			relationStep.SetRelation(GetContext().GetRelationCollection().AddItem(relationStep.GetRelation()));
			GetContext().GetRelationCollection().GetRelationMap()[relationStep.GetRelation().GetKey()].Add((IRelated)item);
		}
	}
	/// <summary>
	/// Handles step removed events.
	/// </summary>
	private void OnStepRemoved(Endpoint item, StepEventArgs e)
	{
		if (e.GetStep().GetKind() == StepKind.Group)
		{
			GetContext().GetGroups().GetRelationMap()[((GroupStep)e.GetStep()).GetGroup().GetKey()].Remove(item);
		}
		if (e.GetStep().GetKind() == StepKind.Relation)
		{
			GetContext().GetRelationCollection().GetRelationMap()[((RelationStep)e.GetStep()).GetRelation().GetKey()].Remove(item);
		}
	}
	/// <summary>
	/// Handles group changing events.
	/// </summary>
	private void OnGroupChanging(Endpoint item, ChangedEventArgs<Group> e)
	{
		// The old group loses the endpoint and the new one gains it. The new value is replaced by
		// the stored group.
		GetContext().GetGroups().GetRelationMap()[e.GetOldValue().GetKey()].Remove(item);
		e.SetNewValue(GetContext().GetGroups().AddItem(e.GetNewValue()));
		GetContext().GetGroups().GetRelationMap()[e.GetNewValue().GetKey()].Add((IRelated)item);
	}
	/// <summary>
	/// Handles relation changing events.
	/// </summary>
	private void OnRelationChanging(Endpoint item, ChangedEventArgs<RelationDefinition> e)
	{
		// The same swap is done for relations, so a definition is counted as referenced only while
		// a step uses it.
		GetContext().GetRelationCollection().GetRelationMap()[e.GetOldValue().GetKey()].Remove(item);
		e.SetNewValue(GetContext().GetRelationCollection().AddItem(e.GetNewValue()));
		GetContext().GetRelationCollection().GetRelationMap()[e.GetNewValue().GetKey()].Add((IRelated)item);
	}
	#endregion // Event handlers
} // end DocumentCollection
