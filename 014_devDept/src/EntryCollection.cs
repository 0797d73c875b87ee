/*
 * Keeps an ordered list of ResourceEntry objects, held by the base class and reached through
 * GetList, that can be looked up by key or by position. Key lookups match case-insensitively and
 * take the first match, and SetData and SetEntry replace an existing entry or add a new one. The
 * plain AddEntry overloads, AddRange and InsertEntry add without checking for a duplicate key.
 * LoadFromXml and SaveToXml read and write the list as entity elements under an entities element.
 */
using System;
using System.Xml;

#region class EntryCollection

[Serializable]
internal sealed class EntryCollection : ObjectListBase {

	public EntryCollection() : base() {
	}



	public ResourceEntry this[int index] {
		get 
		{
			// An item that is not a ResourceEntry comes back as null.
			return GetList()[index] as ResourceEntry;
		}

		set
		{
			GetList()[index] = value;
		}
	}


	public byte[] GetData(string key)
	{
		int index = IndexOfName(key);
		
		// A missing key returns null rather than throwing.
		if (index == -1) {				
			return null;
		}

		return this[index].GetData();
	}

	public void SetData(string key, byte[] value)
	{
		int index = IndexOfName(key);

		if (index == -1) {
			AddEntry(key,value);				
		}
		else	{
			this[index].SetData(value);
		}
	}


	/// <summary>
	/// No duplicate check is made here; if a key is added twice, IndexOfName and the key lookups
	/// only ever find the first entry.
	/// </summary>
	public int AddEntry(ResourceEntry value) 
	{
		return GetList().Add(value);
	}

	public void SetEntry(ResourceEntry value)
	{
		if (value == null) return;

		int index = IndexOfName(value.GetKey());

		if (index == -1) AddEntry(value); else this[index] = value;
	}
	
	public ResourceEntry AddEntry(string key, byte[] values) 
	{
		ResourceEntry obj = new ResourceEntry(key,values);

		GetList().Add(obj);

		return obj;
	}

	public void AddRange(ResourceEntry[] array)
	{
		if (array == null) return;

		foreach (ResourceEntry so in array)
			AddEntry(so);
	}

	public void AddRange(EntryCollection collection)
	{
		if (collection == null) return;

		foreach (ResourceEntry so in collection)
			AddEntry(so);
	}

	public void InsertEntry(int index, ResourceEntry value) 
	{
		GetList().Insert(index,value);
	}

	public void RemoveEntry(ResourceEntry value) 
	{
		GetList().Remove(value);
	}
	
	public void CopyEntriesTo(ResourceEntry[] array,int index) 
	{
		GetList().CopyTo(array,index);
	}

	public int IndexOfEntry(ResourceEntry value) 
	{
		return GetList().IndexOf(value);	
	}

	public int IndexOfName(string key)
	{
		int index = 0;

		foreach (ResourceEntry o in this)
		{
			// Compares with ignoreCase true, so keys that differ only in letter case count as one
			// name.
			if (String.Compare(key,o.GetKey(),true) == 0) 
			{
				return index;
			}

			index++;
		}

		return -1;	
	}

	public bool ContainsEntry(ResourceEntry value) 
	{
		return GetList().Contains(value);	
	}

	public bool ContainsName(string key) {		
		return IndexOfName(key)==-1?false:true;
	}

	///<summary>Deserialize the content from XML.</summary>
	///<param name="r">Input XmlReader.</param>
	public void LoadFromXml(XmlReader r) 
	{
		ArgumentGuard.NotNull(r, "entities");

		// The list is cleared before the root is checked, so input without an entities root leaves
		// the collection empty.
		if (Count > 0) Clear();

		r.MoveToContent();

		if (r.Name != "entities") return;

		r.Read();

		while(!r.EOF)
		{
			if (r.IsStartElement())
			{
				if (r.Name == "entity")
				{
					ResourceEntry o = new ResourceEntry();
					o.Deserialize(r);
					AddEntry(o);
				}
				else
				{
					// Unknown child elements are skipped whole, together with their contents.
					r.Skip();
				}
			}
			else
			{
				// The first node that is not a start element, such as the closing entities tag, is
				// consumed and ends the loop.
				r.Read();
				break;
			}
		}
	}

	
	
	
	
	///<summary>Inserts XML serialized data at the current position of the specified writer.</summary>
	///<param name="w">Output XmlWriter.</param>
	///<param name="options">Options passed on to each entry.</param>
	public void SaveToXml(XmlWriter w, LicenseOptions options) {

		ArgumentGuard.NotNull(w, "entities");
	
		// An empty collection writes nothing at all; LoadFromXml then finds no entities root and
		// leaves the list empty.
		if (Count==0) return;
	
		w.WriteStartElement("entities");

		foreach(object o in this)
		{
			((ResourceEntry)o).Serialize(w,options);
		}

		w.WriteEndElement();
	}
}

#endregion
