using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using ZaltaVex.Licensing.v5;

#region CollectionBase class

/// <summary>
/// Strongly typed tree of components.
/// </summary>
[Serializable]
internal sealed class ItemTree : ContainerBase
{
	private ActivationLicense owner;

	/// <summary>
	/// The use count is not serialized, so a deserialized tree always starts with zero users.
	/// </summary>
	[NonSerialized]
	private int useCount;

	private readonly object ownerItem;

	#region Constructors

	/// <summary>
	/// Constructor
	/// </summary>
	public ItemTree() : base()
	{
	}


	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="owner"></param>
	public ItemTree(ActivationLicense parent, object owner) : base()
	{
		this.owner = parent;
		this.ownerItem = owner;
	}


	#endregion

	#region Methods

	/// <summary>
	/// Gets the parent of this collection.
	/// </summary>
	/// <returns>Parent of this collection.</returns>
	public ActivationLicense GetOwner()
	{
		return this.owner;
	}
	
	/// <summary>
	/// Sets the parent of this collection.
	/// </summary>
	/// <param name="parent">Desired parent.</param>
	public void SetOwner(ActivationLicense parent)
	{
		// When this tree belongs to a LicenseComponent2, the new parent must be the same object as
		// that component's licence; any other value, null included, throws and leaves the owner
		// unchanged.
		if (ownerItem is LicenseComponent2)
		{
			if (!object.ReferenceEquals(parent, ((LicenseComponent2)ownerItem).Owner))
			{
				throw new LicensingException(StringLookup.GetString(1159788883));
			}
		}
		this.owner = parent;
	}

	/// <summary>
	/// Gets the owner of this collection. Where 'Owner' is the object that contains this collection as a property.
	/// </summary>
	/// <returns>Owner of this collection.</returns>
	public object GetOwnerItem()
	{
		return this.ownerItem;
	}

	#endregion

	#region Properties

	/// <summary>
	/// Gets an item of this collection.
	/// </summary>
	public LicenseComponent2 this[int index]
	{
		get
		{
			// A stored element that is not a LicenseComponent2 comes back as null instead of
			// throwing.
			return AsList()[index] as LicenseComponent2;
		}
		set
		{
			AsList()[index] = value;
		}
	}

	/// <summary>
	/// Returns the first item of the specified type or null if not found.
	/// </summary>
	/// <param name="entityType"></param>
	/// <returns></returns>
	public LicenseComponent2 this[Type entityType]
	{
		get
		{
			// Looks through the whole tree and accepts derived types.
			return FindFirst(entityType, true);
		}
	}

	/// <summary>
	/// Returns the first item found by the specified name.
	/// </summary>
	/// <param name="name"></param>
	/// <returns>The first item matching the <paramref name="name"/> parameter or null if not found.</returns>
	public LicenseComponent2 this[string name]
	{
		get
		{
			return FindByName(name);
		}
	}
	#endregion


    #region CollectionBase overrides

		/// <summary>
	/// Adds the specified object.
	/// </summary>
	public void Add5(LicenseComponent2 value)
	{
		AsList().Add(value);
	}

	/// <summary>
	/// Inserts the specified object.
	/// </summary>
	public void Insert4(int index, LicenseComponent2 value)
	{
		AsList().Insert(index, value);
	}
	
	/// <summary>
	/// Removes the specified object.
	/// </summary>
	public void Remove4(LicenseComponent2 value)
	{
		AsList().Remove(value);
	}
	
	/// <summary>
	/// Copies the collection starting the copy at the desired index.
	/// </summary>
	public void CopyTo4(LicenseComponent2[] value, int index)
	{
		AsList().CopyTo(value, index);
	}
	
	/// <summary>
	/// Gets the index for the specified object.
	/// </summary>
	public int IndexOf4(LicenseComponent2 value)
	{
		return AsList().IndexOf(value);
	}
	
	/// <summary>
	/// Checks if the collection contains the specified object.
	/// </summary>
	public bool Contains4(LicenseComponent2 value)
	{
		return AsList().Contains(value);
	}

	/// <summary>
	/// Keeps the parent and the owning collection of added and removed items up to date.
	/// </summary>
	protected override void OnChanged(CollectionChangeArgs args)
	{
		LicenseComponent2 item = args.GetElement() as LicenseComponent2;
		if (args.GetChangeAction() == CollectionChangeAction.Add)
		{
			// An item keeps the first collection it was added to as its detachedChildren; adding
			// it to a second collection does not replace that link.
			if (item.detachedChildren == null)
				item.detachedChildren = this;

			// With no owner set, added items keep their current licence. With an owner, any item
			// bound to a different licence is moved onto this one.
			if (owner != null && !object.ReferenceEquals(item.Owner, owner))
				item.SetOwner(owner);
		}
		else if (args.GetChangeAction() == CollectionChangeAction.Remove && object.ReferenceEquals(item.detachedChildren, this))
		{
			item.detachedChildren = null;
		}
		base.OnChanged(args);
	}

	#endregion


    /// <summary>
	/// Calls DisposeInternal on every item of this collection.
	/// </summary>
	/// <param name="callRegen"></param>
	public void SetActiveAll(bool callRegen)
	{
		// Every item gets the same flag; children are not visited here.
		foreach (LicenseComponent2 e in this)
			e.DisposeInternal(callRegen);
	}

	#region Internal methods
	#region Validating

	// INTERNAL USE ONLY
	internal ZaltaVex.Licensing.v5.ValidationResult ValidateAll(LicenseSession vc)
	{
		foreach (LicenseComponent2 s in this)
		{				
            vc.LogMessage(StringLookup.GetString(1159788937), new object[] { s, s.GetIdentifier() });
            ZaltaVex.Licensing.v5.ValidationResult r = s.Validate(vc);
            // The item is marked validated before its result is checked, so a failing item is
            // still flagged and a later ResetValidation is needed to clear it.
            s.validated = true;
            vc.LogMessage(StringLookup.GetString(1159790028), new object[] { s, s.GetIdentifier(), r });
            // Validation stops at the first result other than Valid and returns that result, so
            // items after a failure are neither validated nor logged.
            if (r != ValidationResult.Valid)
			{
				return r;
			}
		}
		return ValidationResult.Valid;
	}

	// INTERNAL USE ONLY
	internal ZaltaVex.Licensing.v5.ValidationResult ValidateAllInOrder(LicenseSession vc)
	{
		foreach (LicenseComponent2 s in this)
		{
            vc.LogMessage(StringLookup.GetString(1159789997), new object[] { s, s.GetIdentifier() });
            ZaltaVex.Licensing.v5.ValidationResult r = s.ValidateInOrder(vc);
            vc.LogMessage(StringLookup.GetString(1159790028), new object[] { s, s.GetIdentifier(), r });
            if (r != ValidationResult.Valid)
			{
				return r;
			}
			// The item is marked validated only after it passes; a failing item stays unmarked,
			// unlike ValidateAll, which marks every item it reaches whether it passed or not.
			s.validated = true;
		}
		return ValidationResult.Valid;
	}

	// INTERNAL USE ONLY
	internal void ResetValidation()
	{
		foreach (LicenseComponent2 s in this)
		{
			s.validated = false;
			// Unlike the validation loops, the reset goes down through all child collections.
			if (s.HasChildren())
				s.GetChildren().ResetValidation();
		}
	}

	#endregion

	#region Status

	internal ValidationStatus GetLowestResult(LicenseSession vc)
	{
		ValidationStatus returnCode;
		ValidationStatus finalReturnCode;

		finalReturnCode = ValidationStatus.Invalid;

		foreach (LicenseComponent2 s in this)
		{
			returnCode = s.GetValidationOutcome(vc);
			if (returnCode < finalReturnCode)
			{
				finalReturnCode = returnCode;
				// ValidationStatus is compared as an ordered value where lower is better, so the
				// loop keeps the lowest status seen and returns at once on zero, since nothing can
				// rank below it. An empty tree returns Invalid.
				if (returnCode == 0)
					return returnCode;
			}
		}
		
		return finalReturnCode;
	}

	#endregion
    
	#region Threading

	internal void BeginUse()
	{
		Interlocked.Increment(ref useCount);
	}

	internal bool EndUse()
	{
		// Returns true once the count falls to zero or below, meaning no user is left. An EndUse
		// without a matching BeginUse drives the count negative and still returns true.
		return Interlocked.Decrement(ref useCount) <= 0;
	}

	#endregion

	#endregion Internal methods

	#region Searching
	
	/// <summary>
	/// Returns all items with the specified type, including the ones inside child collections.
	/// </summary>
	/// <param name="entityType">Type of the item to search.</param>
	/// <param name="includingDerivedTypes">If true it includes derived types.</param>
	/// <returns>All found items of the specified type.</returns>
	public LicenseComponent2[] GetAllOfType(Type entityType, bool includingDerivedTypes)
	{
		return GetAllOfType(entityType, includingDerivedTypes, false);
	}

    /// <summary>
    /// Returns all items with the specified type, including the ones inside child collections.
    /// </summary>
    /// <param name="entityType">Type of the item to search.</param>
    /// <param name="includingDerivedTypes">If true it includes derived types.</param>
    /// <param name="includeInstanceChildren">Indicates if child collections have to be filtered by the child's filter name.</param>
    /// <returns>All found items of the specified type.</returns>
    public LicenseComponent2[] GetAllOfType(Type entityType, bool includingDerivedTypes, bool includeInstanceChildren)
    {
        ArrayList eList = new ArrayList();
        CollectOfType(eList, this, entityType, includingDerivedTypes, includeInstanceChildren);
        return (eList.ToArray(typeof(LicenseComponent2)) as LicenseComponent2[]);
    }


	private static void CollectOfType(ArrayList eList, ItemTree section, Type entityType, bool derivedTypes, bool instanceChild)
	{
		foreach (LicenseComponent2 sec in section)
		{
			if (derivedTypes)
			{
				if (entityType.IsAssignableFrom(sec.GetType()))
					eList.Add(sec);
			}
			else
			{
				if (sec.GetType() == entityType)
					eList.Add(sec);
			}
		}

		// Children are searched only after every item at this level has been checked, so matches
		// come out level by level within each branch: items of this tree first, then each child's
		// subtree in order.
		foreach (LicenseComponent2 sec in section)
		{
			if (sec.HasChildren())
			{
				// With instanceChild set, a child that has a filter name is searched through a
				// filtered copy that holds only its unnamed groups and the groups matching that
				// name.
				if (instanceChild && sec.GetFilterName() != null)
					CollectOfType(eList, sec.GetChildren().CreateFiltered(sec.GetFilterName()), entityType, derivedTypes, instanceChild);
				else
					CollectOfType(eList, sec.GetChildren(), entityType, derivedTypes, instanceChild);
			}
		}
	}

	/// <summary>
	/// Returns first item found with the specified type, including the ones inside child collections.
	/// </summary>
	/// <param name="entityType">Type of the item to search.</param>
	/// <param name="includingDerivedTypes">If true it includes derived types.</param>
	/// <returns>First found item of the specified type.</returns>
	public LicenseComponent2 FindFirst(Type entityType, bool includingDerivedTypes)
	{
		return FindFirst(entityType, includingDerivedTypes, false);
	}

	/// <summary>
	/// Returns first item found with the specified type, including the ones inside child collections.
	/// </summary>
	/// <param name="entityType">Type of the item to search.</param>
	/// <param name="includingDerivedTypes">If true it includes derived types.</param>
	/// <param name="includeInstanceChildren">Indicates if child collections have to be filtered by the child's filter name.</param>
	/// <returns>First found item of the specified type.</returns>
	public LicenseComponent2 FindFirst(Type entityType, bool includingDerivedTypes, bool includeInstanceChildren)
	{
		return FindFirst(entityType, includingDerivedTypes, includeInstanceChildren, this);
	}

	private LicenseComponent2 FindFirst(Type entityType, bool includingDerivedTypes, bool includeInstanceChildren, ItemTree collection)
	{
		foreach (LicenseComponent2 sec in collection)
		{
			if (includingDerivedTypes)
			{
				if (entityType.IsAssignableFrom(sec.GetType()))
					return sec;
			}
			else
			{
				if (entityType == sec.GetType())
					return sec;
			}
		}

		// The second pass searches into children only after the first pass found no direct match
		// here, so a match at this level wins over any deeper one.
		foreach (LicenseComponent2 sec in collection)
		{
			if (!sec.HasChildren())
				continue;

			if (includeInstanceChildren && sec.GetFilterName() != null)
			{
				LicenseComponent2 s = FindFirst(entityType, includingDerivedTypes, includeInstanceChildren, sec.GetChildren().CreateFiltered(sec.GetFilterName()));
				if (s != null)
					return s;
				else 
					continue;
			}
			else
			{
				LicenseComponent2 s = FindFirst(entityType, includingDerivedTypes, includeInstanceChildren, sec.GetChildren());

				if (s != null)
					return s;
				else 
					continue;
			}
		}
		return null;
	}
    
	/// <summary>
	/// Returns an item using its identifier or its title.
	/// </summary>
	/// <param name="name">Identifier or title of the item.</param>
	/// <returns>First item found matching the <paramref name="name"/> or null if no item is found.</returns>
	public LicenseComponent2 FindByName(string name)
	{
		// A name starting with '#' is taken as a type key: the rest is used to create a component,
		// and the first item of that type or a derived type is returned. For "#X", "X" is passed
		// to Create.
		if (name != null && name.Length > 0 && name[0] == '#')
		{
			LicenseComponent2 sec = LicenseComponent2.Create(name.Substring(1));
			if (sec != null)
				return this[sec.GetType()];
			else
				return null;
		}

		// Identifiers are matched first, ignoring case, across the whole tree; titles are searched
		// only when no identifier matches, and the title match is exact and case-sensitive.
		LicenseComponent2 found = FindByName(name, this);
		if (found != null)
			return found;

		// Only the first title match is used; the enumeration stops there.
		foreach (LicenseComponent2 match in EnumerateWhere(s => s.GetTitle() == name))
			return match;

		return null;
	}

	private static LicenseComponent2 FindByName(string name, ItemTree section)
	{
		foreach (LicenseComponent2 s in section)
		{
			if (String.Compare(name, s.GetIdentifier(), true) == 0)
				return s;
		}

		foreach (LicenseComponent2 sec in section)
		{
			if (!sec.HasChildren())
				continue;

			LicenseComponent2 s = FindByName(name, sec.GetChildren());
			if (s != null)
				return s;				
		}

		return null;
	}

    /// <summary>
	/// Returns an item using its position in the flattened tree.
	/// </summary>
	/// <param name="sdjeIndexForIfcExport">Flat index of the item.</param>
	/// <returns>The item at the given position or null if not found.</returns>
	public LicenseComponent2 GetAtFlatIndex(int sdjeIndexForIfcExport)
	{
		int idx=0;
		LicenseComponent2 newObject = GetAtFlatIndex(sdjeIndexForIfcExport, this, ref idx);
		return newObject;
	}
	
    

	/// <summary>
	/// The counter is passed by reference so numbering continues across recursive calls; a negative
	/// or too-large index returns null.
	/// </summary>
	private static LicenseComponent2 GetAtFlatIndex(int idx, ItemTree collecction, ref int counter)
	{

		foreach (LicenseComponent2 s in collecction)
		{
			// The counter numbers items depth first, a parent before its children. For items
			// A(with children A1, A2), B, the indexes are A=0, A1=1, A2=2, B=3.
			if (counter == idx)
				return s;

			counter++;
			if (s.HasChildren())
			{
				LicenseComponent2 localObject = GetAtFlatIndex(idx, s.GetChildren(), ref counter);
				if (localObject != null)
					return localObject;
			}
		}

		return null;
	}

    /// <summary>
	/// Returns the index of an item in the flattened tree.
	/// </summary>
	/// <param name="obj">The object that should be found.</param>
	/// <returns>Returns the index of the given object (-1 if not found).</returns>
	public int IndexOfFlat(LicenseComponent2 obj)
	{
		CallerGuard.ThrowIfNull(obj, StringLookup.GetString(1159788970));

		int counter = 0;
		return IndexOfFlat(obj, this, ref counter);
	}

	private static int IndexOfFlat(LicenseComponent2 Object, ItemTree collecction, ref int counter)
	{

		foreach (LicenseComponent2 s in collecction)
		{
			// Matching is by reference, so an equal but different object is not found.
			if (object.ReferenceEquals(s, Object))
				return counter;

			// Same depth-first numbering as GetAtFlatIndex, so for an item found here
			// GetAtFlatIndex of the returned index gives the same item back.
			counter = counter + 1;
			if (s.HasChildren())
			{
				int localObject = IndexOfFlat(Object, s.GetChildren(), ref counter);
				if (localObject > -1)
					return localObject;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns a list of all groups in this collection that match the <paramref name="layerName"/> specified.
	/// </summary>
	/// <param name="layerName">Name to match. See also Remarks.</param>
	/// <returns>List of all matching groups.</returns>
	/// <remarks>With null, items that are not groups are returned as well.</remarks>
	public System.Collections.Generic.IList<LicenseComponent2> FilterByName(string layerName)
	{
		List<LicenseComponent2> list = new List<LicenseComponent2>();

		foreach (LicenseComponent2 sec in this)
		{
			if (sec is ComponentGroup)
			{
				// Only ComponentGroup items are tested against the name; other items are included
				// only when the name is null.
				if (((ComponentGroup)sec).GetNames().Matches(layerName))
					list.Add(sec);
			}
            else if(layerName == null)
                list.Add(sec);
		}

		return list;
	}

	/// <summary>
	/// Verifies if a given name exists in this collection. 
	/// </summary>
	/// <param name="layerName">Name to search.</param>
	/// <returns>True if the name is found otherwise returns false.</returns>
	public bool HasNamed(string layerName)
	{
		// Both null and empty names are rejected with the same exception type.
		if (layerName == null || layerName.Length == 0)
			throw new ArgumentNullException(StringLookup.GetString(1159788990));

		LicenseComponent2 entity = GetOwnerItem() as LicenseComponent2;
		if (entity != null)
		{
			// If the owning component defines no features, the answer is false without looking at
			// any group. A name the owner does not define throws rather than returning false.
			if (entity.GetFeatures() == null || entity.GetFeatures().Count == 0)
				return false;

			if (!entity.GetFeatures().Contains(layerName))
				throw new LicensingException(StringLookup.GetString(1159764740), new object[] { layerName, entity.GetDisplayName() });
		}

		foreach (LicenseComponent2 sec in this)
		{
			if (sec is ComponentGroup)
			{
				if (((ComponentGroup)sec).GetNames().Matches(layerName))
					return true;
			}
		}
	
		return false;
	}

	/// <summary>
	/// Inserts into the destination collection all the items passed.
	/// </summary>
	/// <param name="destination">Destination collection.</param>
	/// <param name="source">Source items.</param>
	private void AppendAll(ItemTree destination, System.Collections.IEnumerable source)
	{
		foreach (LicenseComponent2 sec in source)
		{
			destination.Add5(sec);
		}
	}
	/// <summary>
	/// Selects all items without a name and all items matching the given name.
	/// </summary>
	/// <param name="name">Name to match.</param>
	/// <returns>A new collection, or this one when the owner defines no names.</returns>
	public ItemTree CreateFiltered(string name)
	{
		if (name == null || name.Length == 0)
			throw new ArgumentNullException(StringLookup.GetString(1159788977));

		LicenseComponent2 entity = GetOwnerItem() as LicenseComponent2;
		if (entity != null)
		{
			// When the owner defines no features, no filtering is done and this same tree is
			// returned rather than a copy.
			if (entity.GetFeatures() == null || entity.GetFeatures().Count == 0)
				return this;

			if (!entity.GetFeatures().Contains(name))
				throw new LicensingException(StringLookup.GetString(1159764740), new object[] { name, entity.GetDisplayName() });
		}

		// The new tree has no owner, so adding items to it leaves their licence alone; items
		// without a detachedChildren link get this new tree as theirs.
		ItemTree three = new ItemTree();

		// 1) Add items with no name
		AppendAll(three, FilterByName(null));

		// 2) Add items matching name
		AppendAll(three, FilterByName(name));

		return three;
	}

	/// <summary>
	/// Gets an array of all CountHolder items in this collection
	/// </summary>
	/// <param name="onlyHiddenEntities">If true returns only the enabled items</param>
	/// <returns>An array of all the CountHolder items in this collection that meet the filtering criteria</returns>
	public LicenseComponent2[] GetTypedItems(bool onlyHiddenEntities)
	{
		if (Count == 0)
			return new LicenseComponent2[0];

		ArrayList eList = new ArrayList();
		// The search goes through child collections and accepts types derived from CountHolder as
		// well.
		CollectOfType(eList, this, typeof(CountHolder), true, false);
		
		if (eList.Count == 0)
			return new LicenseComponent2[0];
		
		if (onlyHiddenEntities)
		{
			// The index only advances when no item is removed, so the next item is not skipped
			// after a removal. Only enabled items are kept, despite the parameter's name.
			for (int i = 0; i < eList.Count; )
			{
				if (((CountHolder)eList[i]).IsEnabled() == false)
				{
					eList.RemoveAt(i);
				}
				else
					i++;
			}
		}
		
		return (eList.ToArray(typeof(LicenseComponent2)) as LicenseComponent2[]);
	}

	/// <summary>
	/// Gets an array of all CountHolder items in this collection
	/// </summary>
	/// <returns>An array of all the CountHolder items in this collection</returns>
	public LicenseComponent2[] GetTypedItems()
	{
		return GetTypedItems(false);
	}

	/// <summary>
	/// Recursive search of items matching a condition.
	/// </summary>
	public IEnumerable<LicenseComponent2> EnumerateWhere(Predicate<LicenseComponent2> predicate)
	{
		// A null predicate yields nothing rather than throwing.
		if (predicate == null)
			yield break;

		foreach (LicenseComponent2 sec in this)
		{
			if (predicate(sec))
			{
				yield return sec;
			}

			// Each item is tested before its children, so results come out depth first with
			// parents ahead of their descendants.
			if (sec.HasChildren())
			{
				foreach (LicenseComponent2 sec2 in sec.GetChildren().EnumerateWhere(predicate))
					yield return sec2;			
			}
		}
	}
	#endregion
}
#endregion
