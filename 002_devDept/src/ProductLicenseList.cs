/*
 * Holds ProductLicense items for an owning SecureDocument and finds them by position or by
 * instance id. Id lookups go through IndexOfName, which the string indexer and RemoveByName share.
 * When the base list reports an item change, OnItemChanged points that license's licenseFile at
 * the owner, which is null if the parameterless constructor was used.
 */
using System;
using System.Collections;
using System.Diagnostics;

[Serializable]
internal sealed class ProductLicenseList : ItemListBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal SecureDocument owner;

	#region Constructors

	public ProductLicenseList()
	{
	}

	internal ProductLicenseList(SecureDocument owner)
	{
		this.owner = owner;
	}

	#endregion

	/// <summary>
	/// Gets the document that owns this list.
	/// </summary>
	/// <returns>The owner document.</returns>
	public SecureDocument GetOwner()
	{
		return owner;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ProductLicense this[int index]
	{
		get { return GetInnerList()[index] as ProductLicense; }
		set { GetInnerList()[index] = value; }
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ProductLicense this[string id]
	{
		get
		{
			int index = IndexOfName(id);
			if (index == -1)
				return null;

			return this[index];
		}
		set
		{
			// The key must equal the license's own id, so the list cannot store a license under a
			// different name.
			if (value.GetInstanceId() != id)
				throw new LicensingException(StringTable.plg(-908975127));

			int index = IndexOfName(id);
			// An id not yet in the list adds the license at the end rather than failing.
			if (index == -1)
			{
				Add2(value);
				return;
			}

			this[index] = value;
		}
	}

	protected override void OnItemChanged(CollectionChangedArgs e)
	{
		base.OnItemChanged(e);

		// Values that are not ProductLicense are skipped.
		ProductLicense license = e.GetValue() as ProductLicense;
		if (license != null)
			license.licenseFile = owner;
	}

	public int Add2(ProductLicense license)
	{
		return GetInnerList().Add(license);
	}

	public void AddRange(ProductLicense[] licenses)
	{
		if (licenses == null)
			return;

		foreach (ProductLicense license in licenses)
			Add2(license);
	}

	public void AddRange(ProductLicenseList licenses)
	{
		if (licenses == null)
			return;

		foreach (ProductLicense license in (IEnumerable)licenses)
			Add2(license);
	}

	public void Insert2(int index, ProductLicense license)
	{
		GetInnerList().Insert(index, license);
	}

	public void Remove2(ProductLicense license)
	{
		GetInnerList().Remove(license);
	}

	public void RemoveByName(string id)
	{
		int index = IndexOfName(id);
		if (index != -1)
			RemoveAt(index);
	}

	public void CopyTo4(ProductLicense[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}

	public int IndexOf2(ProductLicense license)
	{
		return GetInnerList().IndexOf(license);
	}

	public int IndexOfName(string id)
	{
		for (int i = 0; i < Count; i++)
		{
			// This is a linear scan that returns the first match, so a later license with a
			// duplicate id is never found by name.
			if (this[i].GetInstanceId() == id)
				return i;
		}

		return -1;
	}

	public bool Contains2(ProductLicense license)
	{
		return GetInnerList().Contains(license);
	}

	public ProductLicense[] ToArray()
	{
		// An empty list gives null, not an empty array, so callers must check for null.
		if (Count == 0)
			return null;

		ProductLicense[] array = new ProductLicense[Count];
		CopyTo4(array, 0);
		return array;
	}
}
