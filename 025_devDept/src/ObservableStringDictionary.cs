using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Xml;

/// <summary>
/// String dictionary that raises added, removed and changed events, plus a status event for each of
/// them, and serializes itself as an XML string.
/// </summary>
[Serializable]
internal sealed class ObservableStringDictionary : StringDictionary, ISerializable, IDictionary, ICollection, IEnumerable, IEventSource
{
	#region Fields

	[DebuggerBrowsable(DebuggerBrowsableState.Never)] bool _dirty;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] Stack _items;		
	
	[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)] ChangeEventHandler _itemAdded;
	[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)] ChangeEventHandler _itemRemoved;
	[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)] ChangeEventHandler _itemChanged;
	[NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)] StatusChangedHandler _statusChanged;

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="ObservableStringDictionary"/> class.
	/// </summary>
	public ObservableStringDictionary() { }

	/// <summary>
	/// Deserialization constructor: the whole contents come from the single "Value" entry written
	/// by GetObjectData as XML.
	/// </summary>
	ObservableStringDictionary(SerializationInfo info, StreamingContext context)
	{
		LoadFromXml(info.GetString("Value"));
	}

	#endregion

	#region Methods

	public void AddItemAddedHandler(ChangeEventHandler eh)
	{
		lock (this) _itemAdded += eh;
	}

	public void RemoveItemAddedHandler(ChangeEventHandler eh)
	{
		lock (this) _itemAdded -= eh;
	}

	/// <summary>
	/// Every added event is followed by a changed event, and that by a status event, so changed
	/// handlers see adds as well.
	/// </summary>
	void RaiseItemAdded(CollectionChangeArgs e)
	{
		if (e.GetElement() == null) return;
		if (_itemAdded != null) _itemAdded(this, e);
		RaiseItemChanged(e);
	}

	public void AddItemRemovedHandler(ChangeEventHandler eh)
	{
		lock (this)
		{
			_itemRemoved += eh;
		}
	}

	public void RemoveItemRemovedHandler(ChangeEventHandler eh)
	{
		lock (this)
		{
			_itemRemoved -= eh;
		}
	}

	/// <summary>
	/// Removal also cascades to the changed and status events; a null element stops the whole
	/// chain.
	/// </summary>
	void RaiseItemRemoved(CollectionChangeArgs e)
	{
		if (e.GetElement() == null) return;
		if (_itemRemoved != null) _itemRemoved(this, e);
		RaiseItemChanged(e);
	}

	public void AddItemChangedHandler(ChangeEventHandler eh)
	{
		lock (this)
		{
			_itemChanged += eh;
		}
	}

	public void RemoveItemChangedHandler(ChangeEventHandler eh)
	{
		lock (this)
		{
			_itemChanged -= eh;
		}
	}

	void RaiseItemChanged(CollectionChangeArgs e)
	{
		if (e.GetElement() == null) return;
		if (_itemChanged != null) _itemChanged(this, e);
		RaiseStatusChanged(e);
	}
	
	#region IEventSource interface

	void IEventSource.AddHandler(StatusChangedHandler cc)
	{
		lock (this) _statusChanged += cc;
	}
	void IEventSource.RemoveHandler(StatusChangedHandler cc)
	{
		lock (this) _statusChanged -= cc;
	}
	
	void RaiseStatusChanged(CollectionChangeArgs e)
	{
		if (e.GetElement() == null) return;
		if (_statusChanged != null) _statusChanged(this, new ChangedEventArgs(null, this, e.GetElement(), e.GetChangeAction()));
	}

	#endregion

	/// <summary>
	/// Gets or sets value with the given key.
	/// </summary>
	public override string this[string key]
	{
		get { return base[key]; }
		set 
		{ 
			CheckWritable();
			// Checked before the write, because afterwards the key always exists and a new key
			// could not be told from an overwrite.
			bool boolChg = !ContainsKey(key);
			base[key] = value;
			CollectionChangeArgs args = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Add,
				new DictionaryEntry(key, value));
			if (boolChg)
			{
				RaiseItemAdded(args);
			}
			else
			{
				// An existing key raises only the changed event, with action Refresh, never the
				// added event.
				args.SetChangeAction(System.ComponentModel.CollectionChangeAction.Refresh);
				this.RaiseItemChanged(args);
			}
		}
	}

	/// <summary>
	/// Once IEventSource.Clear2 has set the flag, every later mutation through the public members
	/// throws.
	/// </summary>
	void CheckWritable()
	{
		if (_dirty) throw new LicensingException("restore changes has been called - collection may not change.");
	}
	
	/// <summary>
	/// Adds the specified key and value to the dictionary.
	/// </summary>
	/// <param name="key">The key of the item to add.</param>
	/// <param name="value">The value of the item to add.</param>
	public override void Add(string key, string value)
	{
		CheckWritable();
		base.Add(key, value);
		if (_itemAdded == null && _itemChanged == null && _statusChanged == null) return;
		RaiseItemAdded(new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Add,
			new DictionaryEntry(key, value)));
	}

	/// <summary>
	/// Removes all items from the dictionary.
	/// </summary>
	public override void Clear()
	{
		CheckWritable();

		// We want to store the members of the collection in an ArrayList since
		// we will be sending the rejected items in the event.

		if (base.Count == 0) return;

		// Entries are copied first because the base is cleared before any event is raised, and
		// each removed entry is still reported.
		ArrayList arr = new ArrayList();

		foreach (DictionaryEntry curEntry in this)
		{
			arr.Add(curEntry);
		}
					
		base.Clear();
		
		if (_itemRemoved != null || _itemChanged != null)
		{
			for (int i = 0; i < arr.Count; i++)
			{
				CollectionChangeArgs e = new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove, arr[i]);
				RaiseItemRemoved(e);
			}
		}
	}

	/// <summary>
	/// Clears the dictionary, without raising any events.
	/// </summary>
	internal void ClearSilently()
	{
		// Skips the writable check as well, so it still works after Clear2.
		base.Clear();
	}

	/// <summary>
	/// Removes the item with the specified key from the dictionary.
	/// </summary>
	/// <param name="key">The key of the item to remove.</param>
	public override void Remove(string key)
	{
		CheckWritable();
		// The value is read before removal so the removed event can carry it.
		string strValue = this[key];
		base.Remove(key);
		if (_itemRemoved == null && _itemChanged == null) return;
		RaiseItemRemoved(new CollectionChangeArgs(System.ComponentModel.CollectionChangeAction.Remove,
			new DictionaryEntry(key, strValue)));
	}

	/// <summary>
	/// Removes all items with a key that matches the given prefix.
	/// </summary>
	/// <param name="prefix">The prefix string.</param>
	public void RemoveByPrefix(string prefix)
	{
		CallerGuard.ThrowIfNull(prefix, "prefix");
		ArrayList arr = new ArrayList();

		foreach (string key in Keys)
		{
			// Prefix match ignores case; keys shorter than the prefix are skipped first so the
			// compare never runs past the key.
			if(key.Length >= prefix.Length && String.Compare(prefix, 0, key, 0, prefix.Length, true) == 0)
				arr.Add(key);
		}

		// Keys are collected before removing so the Keys collection is not changed while it is
		// enumerated.
		foreach (string key in arr)
			Remove(key);
	}

	void IEventSource.Clear2()
	{
		_dirty = true;
	}

	#region Serialization 

	/// <summary>
	/// Converts the StringDictionary into its XML representation.
	/// </summary>
	/// <param name="xtw">System.Xml.XmlWriter that serializes the StringDictionary to an XML formatted stream.</param>
	/// <param name="RootElementName">The name of the root element in the resulting document. If the value is null the name 
	/// of the root element will be 'ASCIIStringDict'.</param>
	public void WriteXml(XmlWriter xtw, string RootElementName)
	{
		CallerGuard.ThrowIfNull(xtw, "xtw");
		// An empty dictionary writes nothing, not even the root element; LoadFromXml on such
		// output finds no entries.
		if (Count == 0) return;
		CallerGuard.ThrowIfNull(xtw, "xtw");
		if (RootElementName == null)
			RootElementName = "ASCIIStringDict";
		xtw.WriteStartElement(RootElementName);
		string[] keys = new string[Keys.Count];
		Keys.CopyTo(keys, 0);
		// Keys are sorted so the same contents always produce the same XML.
		Array.Sort(keys);
		foreach (string key in keys)
		{
			xtw.WriteStartElement("StringDictEntry");
			xtw.WriteAttributeString("Key", key);
			xtw.WriteCData(this[key]);
			xtw.WriteEndElement();
		}
		xtw.WriteEndElement();
	}

	/// <summary>
	/// Converts the XML representation into an ObservableStringDictionary.
	/// </summary>
	/// <param name="reader">System.Xml.XmlReader from which the XML representation is read.</param>
	public void ReadXml(XmlReader reader)
	{
		CallerGuard.ThrowIfNull(reader, "reader");
		// Clear raises removed events for the old entries and throws if Clear2 has been called.
		if (this.Count > 0)
			this.Clear();
		reader.MoveToContent();
		// The root element name is remembered so the loop stops at its end tag.
		string localName = reader.Name; //read main header		
		reader.Read();
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				string key = reader.GetAttribute("Key");
				// Entries may carry the value in a "Val" attribute; otherwise the text content
				// (CDATA from WriteXml) is read.
				string val = reader.GetAttribute("Val");
				if (key != null && key.Length > 0)
				{
					if (val == null)
					{
						reader.Read();
						val = reader.ReadString();
						reader.Read();
						// Entries with an empty value are skipped, so an empty string saved by
						// WriteXml is not restored.
						if (val == null || val.Length == 0)
							continue;
					}
					this.Add(key, val);
				}
				reader.Skip();
			}
			else
			{
				if (reader.Name == localName)
				{
					reader.Read();
					break;
				}
				else
					reader.Read();
			}
		}
	}

	/// <summary>
	/// Converts the StringDictionary into its XML representation.
	/// </summary>
	/// <returns>XML representation of the StringDictionary in UTF8 encoding.</returns>
	public string ToXmlString()
	{
		using (MemoryStream memstrm = new MemoryStream(512))
		{
			// UTF-8 without a byte order mark, so the returned string does not start with a BOM
			// character.
			XmlTextWriter xtw = new XmlTextWriter(memstrm, new UTF8Encoding(false));
			xtw.WriteStartDocument();
			xtw.Indentation = 1; xtw.IndentChar = '\t';
			xtw.Formatting = Formatting.Indented;
			WriteXml(xtw, null);
			xtw.Close();
			memstrm.Flush();
			return Encoding.UTF8.GetString(memstrm.ToArray());
		}
	}

	/// <summary>
	/// Converts a XML representation into an ObservableStringDictionary.
	/// </summary>
	/// <param name="xmlStr">The XML representation.</param>
	public void LoadFromXml(string xmlStr)
	{
		// Read as a fragment, so the text of an empty dictionary, which has no root element,
		// loads as an empty dictionary.
		XmlTextReader xtr = new XmlTextReader(xmlStr, XmlNodeType.Element, null);
		// DTDs are refused and no resolver is set, so the XML text cannot pull in external
		// entities.
		xtr.DtdProcessing = DtdProcessing.Prohibit;
		xtr.XmlResolver = null;
		ReadXml(xtr); xtr.Close();
	}


	/// <summary>
	/// Pushes the contents of the collection into a stack.
	/// </summary>
	internal void PushSnapshot()
	{
		// Snapshots are full copies and nest; each PopSnapshot restores the most recent push.
		if (_items == null) _items = new Stack();
		DictionaryEntry[] deArray = new DictionaryEntry[this.Count];
		this.CopyTo(deArray, 0);
		_items.Push(deArray);
	}

	/// <summary>
	/// Pops the last pushed array from the stack and sets the collection with the extracted items.
	/// </summary>
	/// <exception cref="System.InvalidOperationException">The internal stack is null.</exception>
	internal void PopSnapshot()
	{
		if (_items == null) throw new System.InvalidOperationException();
		DictionaryEntry[] deArray = _items.Pop() as DictionaryEntry[];
		if (deArray == null) throw new System.InvalidOperationException();

		// Restoring goes through the base class, so no events are raised and the writable check is
		// bypassed.
		base.Clear();
		foreach (DictionaryEntry de in deArray)
		{
			base.Add((string)de.Key, (string)de.Value);
		}
	}

	#region IDictionary members

	void IDictionary.Add(Object key, Object value)
	{
		// Non-string keys or values become null through the as casts.
		Add(key as string, value as string);
	}

	void IDictionary.Clear()
	{
		Clear();
	}

	bool IDictionary.Contains(Object key)
	{
		return ContainsKey(key as string);
	}

	IDictionaryEnumerator IDictionary.GetEnumerator()
	{
		return GetEnumerator() as IDictionaryEnumerator;
	}

	bool IDictionary.IsFixedSize
	{
		get { return false; }
	}

	bool IDictionary.IsReadOnly
	{
		get { return false; }
	}

	ICollection IDictionary.Keys
	{
		get { return Keys; }
	}

	void IDictionary.Remove(Object key)
	{
		Remove(key as string);
	}

	ICollection IDictionary.Values
	{
		get { return Values; }
	}

	object IDictionary.this[object key]
	{
		get { return this[key as string]; }
		set { this[key as string] = value as string; }
	}
	#endregion

	#region Interfaces Not Implemented

	/// <summary>
	/// Not supported.
	/// </summary>
	/// <param name="reader">Not used.</param>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void AddUnsupported(string reader)
	{
		throw new System.NotSupportedException();
	}
	#endregion

	#region ISerializable Members

	[SecurityCritical]
	[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand,
		 Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
	void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("Value", this.ToXmlString());
	}
	#endregion
	#endregion
	#endregion
}
