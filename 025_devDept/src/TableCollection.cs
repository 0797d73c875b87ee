using System;
using System.Collections.Generic;

/// <summary>
/// Represents the collection of tables.
/// </summary>
public sealed class TableCollection : ItemCollection<Table>
{
	#region Constructors
	/// <summary>
	/// Delegates with a null name, so the base collection receives null for its name.
	/// </summary>
	internal TableCollection(ModelContext owner) : this(owner, null) { }
	internal TableCollection(ModelContext owner, string name) : base(owner, StringTable.Get(387500228), name)
	{
		// Starts with every flag set, so applying or updating a table carries all column
		// attributes until SetDefaultFlags narrows them.
		defaultFlags = ColumnFlags.All;
	}
	#endregion

	#region Declarations
	// flags used when columns are applied or updated
	private ColumnFlags defaultFlags;
	#endregion

	#region Methods
	/// <summary>
	/// Gets the flags used when columns are applied or updated.
	/// </summary>
	public ColumnFlags GetDefaultFlags()
	{
		return defaultFlags;
	}
	/// <summary>
	/// Sets the flags used when columns are applied or updated.
	/// </summary>
	public void SetDefaultFlags(ColumnFlags value)
	{
		defaultFlags = value;
	}
	/// <summary>
	/// Adds a table built from the current columns.
	/// </summary>
	/// <param name="name">Name of the table.</param>
	public void AddTable(string name)
	{
		AddTableWithComment(name, string.Empty);
	}
	/// <summary>
	/// Adds a table built from the current columns.
	/// </summary>
	/// <param name="name">Name of the table.</param>
	/// <param name="comment">Description of the table.</param>
	public void AddTableWithComment(string name, string comment)
	{
		Table newTable = new Table(name, GetContext().GetColumns());
		newTable.SetDescription(comment);
		AddItem(newTable);
	}
	/// <summary>
	/// Applies the table layout and its columns to the model.
	/// </summary>
	/// <param name="name">Name of the table.</param>
	public void ApplyTableDefaults(string name)
	{
		// The unknown-name branch below runs only if the item map returns null for a missing key
		// instead of throwing.
		Table table = GetItemMap()[name];
		if (table == null)
		{
			throw new ArgumentException(StringTable.Get(387500253), StringTable.Get(387500285));
		}
		// The layout is applied before the columns, so a thrown column error still leaves the
		// model's layout changed.
		GetContext().GetSettings().SetLayout(table.GetLayout());
		foreach (ColumnBinding binding in table.GetColumnBindings().Values)
		{
			// A binding whose column is missing gets a new column first, so every binding ends up
			// applied to a column in the model.
			if (!GetContext().GetColumns().Contains(binding.GetColumnName()))
			{
				Column column = GetContext().GetColumns().AddItem(new Column(binding.GetColumnName()));
				binding.ApplyTo(column, defaultFlags);
			}
			else
			{
				binding.ApplyTo(GetContext().GetColumns()[binding.GetColumnName()], defaultFlags);
			}
		}
	}
	/// <summary>
	/// Updates the table from the model layout and columns.
	/// </summary>
	/// <param name="name">Name of the table.</param>
	public void SyncColumnsFromSource(string name)
	{
		Table table = GetItemMap()[name];
		if (table == null)
		{
			throw new ArgumentException(StringTable.Get(387500253), StringTable.Get(387500290));
		}
		// This is the reverse of ApplyTableDefaults: the table takes the model's layout and
		// columns rather than giving them.
		table.SetLayout(GetContext().GetSettings().GetLayout());
		foreach (Column column in GetContext().GetColumns().GetAll())
		{
			// Model columns without a binding get a new one; bound columns are refreshed using the
			// default flags.
			if (!table.GetColumnBindings().ContainsKey(column.GetKey()))
			{
				table.GetColumnBindings().Add(column.GetKey(), new ColumnBinding(column));
			}
			else
			{
				table.GetColumnBindings()[column.GetKey()].UpdateFrom(column, defaultFlags);
			}
		}
	}
	/// <summary>
	/// Loads a table from file and applies it.
	/// </summary>
	/// <param name="path">File to load.</param>
	/// <param name="overwrite">True to replace a table with the same name.</param>
	public void ImportTable(string path, bool overwrite)
	{
		Table loaded = Table.Load(path);
		if (loaded == null)
		{
			throw new Exception(StringTable.Get(387500311) + path);
		}
		if (GetItemMap().ContainsKey(loaded.GetKey()))
		{
			if (overwrite)
			{
				// The old table is replaced only if Remove19 allows it; a locked or referenced
				// table blocks the removal, and the import then fails.
				if (!Remove19(GetItemMap()[loaded.GetKey()]))
				{
					throw new InvalidOperationException("The existing table could not be replaced: " + loaded.GetKey());
				}
				AddItem(loaded);
			}
		}
		else
		{
			AddItem(loaded);
		}
		// Runs even when an existing table was kept because overwrite was false, so the stored
		// table, not the loaded one, is applied.
		ApplyTableDefaults(loaded.GetKey());
	}
	/// <summary>
	/// Sets the comment of a table.
	/// </summary>
	/// <param name="comment">Comment to set.</param>
	/// <param name="name">Name of the table.</param>
	public void SetTableComment(string comment, string name)
	{
		Table table = GetItemMap()[name];
		if (table == null)
		{
			throw new ArgumentException(StringTable.Get(387500253), StringTable.Get(387500359));
		}
		table.SetComment(comment);
	}
	/// <summary>
	/// Removes all the tables that can be removed.
	/// </summary>
	public void RemoveAllTables()
	{
		// The keys are copied first because Remove18 changes the key collection while the loop
		// runs.
		string[] keys = new string[GetKeys().Count];
		GetKeys().CopyTo(keys, 0);
		foreach (string key in keys)
		{
			// Locked or referenced tables make Remove18 return false and stay in the collection.
			Remove18(key);
		}
	}
	/// <summary>
	/// Adds a table to the collection.
	/// </summary>
	/// <param name="item">Item to add to the collection.</param>
	/// <returns>The added object, or the one already stored with the same key.</returns>
	internal override Table Add7(Table item, bool hasToBePlaced)
	{
		if (item == null) { throw new ArgumentNullException(StringTable.Get(387500364)); }
		Table res;
		// A duplicate key returns the stored table, and the item passed in is not registered.
		if (GetItemMap().TryGetValue(item.GetKey(), out res)) return res;

		// A new unique name is generated when placement is requested or when the item has none
		// yet.
		if (hasToBePlaced || string.IsNullOrEmpty(item.GetUniqueName()))
			GetContext().RegisterName(item.GenerateUniqueName(GetContext().GetNextTicks()));

		GetItemMap().Add(item.GetKey(), item);
		GetRelationMap().Add(item.GetKey(), new RelationList());
		item.SetOwner(this);
		item.AddKeyChanging(new ModelItem.ChangeHandler(OnKeyChanging));
		// Registration comes after the name is settled, because the registry is keyed by the
		// unique name.
		GetContext().Registry.Add(item.GetUniqueName(), item);

		foreach (ColumnBinding binding in item.GetColumnBindings().Values)
		{
			if (!GetContext().GetColumns().Contains(binding.GetColumnName()))
			{
				GetContext().GetColumns().AddItem(new Column(binding.GetColumnName()));
			}
			// A binding whose endpoint is not in the model is pointed at a fixed fallback endpoint
			// name.
			if (!GetContext().GetEndpoints().Contains(binding.GetEndpointName()))
			{
				binding.SetEndpointName(StringTable.Get(387517790));
			}
		}
		return item;
	}
	/// <summary>
	/// Removes a table from the collection.
	/// </summary>
	/// <param name="name">Name of the table to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove18(string name)
	{
		return Remove19(this[name]);
	}
	/// <summary>
	/// Removes a table from the collection.
	/// </summary>
	/// <param name="item">Table to remove.</param>
	/// <returns>True if successful, false if the operation failed.</returns>
	public override bool Remove19(Table item)
	{
		if (item == null) return false;
		if (!Contains(item)) return false;
		// A locked or still-referenced table is kept, so removal fails without changing any map.
		if (item.IsLocked()) return false;
		if (IsReferenced(item)) return false;

		GetContext().Registry.Remove(item.GetUniqueName());
		GetRelationMap().Remove(item.GetKey());
		GetItemMap().Remove(item.GetKey());
		// The unique name is cleared only after the registry entry under it has been removed.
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
		// Renaming onto an existing key throws before any map changes, so a failed rename leaves
		// both maps as they were.
		if (Contains(e.GetNewValue()))
			throw new ArgumentException(StringTable.Get(387500369));

		GetItemMap().Remove(item.GetKey());
		GetItemMap().Add(e.GetNewValue(), (Table)item);
		// The relations are read under the old key before its entry is removed, then moved to the
		// new key.
		List<Relation> relations = GetRelationsOf(item.GetKey());
		GetRelationMap().Remove(item.GetKey());
		GetRelationMap().Add(e.GetNewValue(), new RelationList());
		GetRelationMap()[e.GetNewValue()].Add(relations);
	}
	#endregion // Event handlers
} // end TableCollection
