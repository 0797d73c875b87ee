using System;
using System.Diagnostics;

/// <summary>
/// Represents a collection of <see cref="EmbeddedFile">EmbeddedFile</see> objects.
/// </summary>
[Serializable]
internal sealed class EmbeddedFileCollection : ItemListBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see> class.
	/// </summary>
	public EmbeddedFileCollection() {}

	/// <summary>
	/// Gets an <see cref="EmbeddedFile">EmbeddedFile</see> object based on its index.
	/// </summary>
	/// <param name="index">The zero-based index of the item to get.</param>
	/// <returns>The <see cref="EmbeddedFile">EmbeddedFile</see> object based on its index.</returns>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public EmbeddedFile this[int index]
	{
		// Returns null rather than throwing when the slot holds something that is not an
		// EmbeddedFile.
		get { return aqlp()[index] as EmbeddedFile; }
		set { aqlp()[index] = value; }
	}

	/// <summary>
	/// Gets the data of the <see cref="EmbeddedFile">EmbeddedFile</see> object based on its name.
	/// </summary>
	/// <param name="name">The name of the <see cref="EmbeddedFile">EmbeddedFile</see> object to get the data.</param>
	/// <returns>The data of the <see cref="EmbeddedFile">EmbeddedFile</see> object, or null if not found.</returns>
	public byte[] GetData(string name)
	{
		// Name lookup is case-insensitive and returns the first match, so only the earliest of
		// several same-named files is ever read.
		int i = IndexOfName(name);
		if (i == -1)
		{
			return null;
		}

		// Only slots that IndexOfName matched are cast here, and it already read them through the
		// indexer.
		return ((EmbeddedFile)aqlp()[i]).apor();
	}

	/// <summary>
	/// Sets the data of the <see cref="EmbeddedFile">EmbeddedFile</see> object based on its name.
	/// </summary>
	/// <param name="name">The name of the <see cref="EmbeddedFile">EmbeddedFile</see> object to set the data.</param>
	/// <param name="value">The new data for the <see cref="EmbeddedFile">EmbeddedFile</see> object.</param>
	public void SetData(string name, byte[] value)
	{
		// Unknown names are appended as new files; known names keep their position and only the
		// data of that entry changes.
		int i = IndexOfName(name);
		if (i == -1)
		{
			AddNew(name, value);
		}
		else
		{
			((EmbeddedFile)aqlp()[i]).apos(value);
		}
	}

	/// <summary>
	/// Adds an <see cref="EmbeddedFile">EmbeddedFile</see> object.
	/// </summary>
	/// <param name="value">The <see cref="EmbeddedFile">EmbeddedFile</see> object to add to the collection.</param>
	/// <returns>The index at which the new element was inserted.</returns>
	public int AddFile(EmbeddedFile value)
	{
		return aqlp().Add(value);
	}

	/// <summary>
	/// Adds or replaces an <see cref="EmbeddedFile">EmbeddedFile</see> object.
	/// </summary>
	/// <param name="value">The <see cref="EmbeddedFile">EmbeddedFile</see> object to add to the collection.</param>
	public void AddOrReplace(EmbeddedFile value)
	{
		if(value == null)
			return;

		// Matching is by name, ignoring case, so a file named "A" replaces an existing "a" at the
		// same index.
		int i = IndexOfName(value.apop());
		if (i == -1)
		{
			AddFile(value);
		}
		else
		{
			// The first entry with that name is replaced; any later duplicates stay in place.
			this[i] = value;
		}
	}

	/// <summary>
	/// Adds an <see cref="EmbeddedFile">EmbeddedFile</see> object based on its name and data.
	/// </summary>
	/// <param name="name">The name of the <see cref="EmbeddedFile">EmbeddedFile</see> object to add to the collection.</param>
	/// <param name="value">The data for the <see cref="EmbeddedFile">EmbeddedFile</see> object.</param>
	/// <returns>The <see cref="EmbeddedFile">EmbeddedFile</see> object that was added.</returns>
	public EmbeddedFile AddNew(string name, byte[] value)
	{
		// The name is not checked here, so calling this for an existing name leaves two entries
		// that share it.
		EmbeddedFile data = new EmbeddedFile(name, value);
		aqlp().Add(data);
		return data;
	}

	/// <summary>
	/// Adds the range.
	/// </summary>
	/// <param name="value">The objects to add.</param>
	public void AddFiles(EmbeddedFile[] value)
	{
		if(value == null)
			return;

		// Null entries in the array are added as they are, and later name lookups will meet them.
		foreach (EmbeddedFile d in value)
			AddFile(d);
	}

	/// <summary>
	/// Adds the range.
	/// </summary>
	/// <param name="value">The collection whose objects are added.</param>
	public void AddFiles(EmbeddedFileCollection value)
	{
		// Adding a collection to itself would change it while it is being enumerated.
		if(value == null)
			return;

		foreach (EmbeddedFile d in value)
			AddFile(d);
	}

	/// <summary>
	/// Inserts an <see cref="EmbeddedFile">EmbeddedFile</see> object to the <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see> at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index where <paramref name="value">value</paramref> should be inserted.</param>
	/// <param name="value">The <see cref="EmbeddedFile">EmbeddedFile</see> object to add to the collection.</param>
	public void InsertFile(int index, EmbeddedFile value)
	{
		aqlp().Insert(index, value);
	}

	/// <summary>
	/// Removes a specific <see cref="EmbeddedFile">EmbeddedFile</see> object from the <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see>.
	/// </summary>
	/// <param name="value">The <see cref="EmbeddedFile">EmbeddedFile</see> object to remove from the collection.</param>
	public void RemoveFile(EmbeddedFile value)
	{
		aqlp().Remove(value);
	}

	/// <summary>
	/// Copies the entire collection to a compatible one-dimensional System.Array,
	/// starting at the specified index of the target array.
	/// </summary>
	/// <param name="array">The one-dimensional System.Array that is the destination of the elements copied from the collection.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param>
	public void CopyToArray(EmbeddedFile[] array, int index)
	{
		aqlp().CopyTo(array, index);
	}

	/// <summary>
	/// Determines the index of a specific <see cref="EmbeddedFile">EmbeddedFile</see> object in the <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see>.
	/// </summary>
	/// <param name="value">The <see cref="EmbeddedFile">EmbeddedFile</see> object to locate in the collection.</param>
	/// <returns>The index of <paramref name="value">value</paramref> if found in the collection; otherwise, -1.</returns>
	public int IndexOfFile(EmbeddedFile value)
	{
		return aqlp().IndexOf(value);
	}

	/// <summary>
	/// Determines the index of an <see cref="EmbeddedFile">EmbeddedFile</see> object in the <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see> based on its name.
	/// </summary>
	/// <param name="name">The name of the <see cref="EmbeddedFile">EmbeddedFile</see> object to locate in the collection.</param>
	/// <returns>The index of the object if found in the collection; otherwise, -1.</returns>
	public int IndexOfName(string name)
	{
		// Linear scan, so each name lookup costs O(n) and SetData or AddOrReplace in a loop costs
		// O(n²).
		for (int i = 0; i < this.Count; i++)
			if (string.Compare(name, this[i].apop(), true) == 0)
				return i;

		return -1;
	}

	/// <summary>
	/// Determines whether <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see> contains a specific <see cref="EmbeddedFile">EmbeddedFile</see> object.
	/// </summary>
	/// <param name="value">The <see cref="EmbeddedFile">EmbeddedFile</see> object to locate in the collection.</param>
	/// <returns>true if the collection contains the specified object; otherwise, false.</returns>
	public bool ContainsFile(EmbeddedFile value)
	{
		return aqlp().Contains(value);
	}

	/// <summary>
	/// Determines whether <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see> contains a specific <see cref="EmbeddedFile">EmbeddedFile</see> object based on its name.
	/// </summary>
	/// <param name="name">The name of the <see cref="EmbeddedFile">EmbeddedFile</see> object to locate in the collection.</param>
	/// <returns>true if the collection contains the specified object; otherwise, false.</returns>
	public bool ContainsName(string name)
	{
		return IndexOfName(name) != -1;
	}

	/// <summary>
	/// Reads the serialized <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see> XML subtree using the specified <see cref="System.Xml.XmlReader">XmlReader</see>.
	/// </summary>
	/// <param name="reader">The XmlReader used to read the XML subtree.</param>
	public void ReadXml(System.Xml.XmlReader reader)
	{
		// Any existing contents are dropped before reading, so loading replaces the collection
		// rather than merging into it.
		ArgumentCheck.tgt(reader, StringResolver.GetString(-436494057));

		if (Count > 0)
			Clear();

		// If the root element name does not match, the method returns with the collection already
		// cleared and the reader not advanced.
		reader.MoveToContent();
		if (reader.Name != StringResolver.GetString(-436485687))
			return;

		// Steps past the container start tag so the loop sees only its children.
		reader.Read();

		// Reaching EOF before an end tag just ends the loop, keeping the files read so far.
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				// Unknown child elements are skipped whole, so an unfamiliar element in the data
				// does not stop the load.
				if (reader.Name == StringResolver.GetString(-436484659))
				{
					EmbeddedFile d = new EmbeddedFile();
					d.appd(reader);
					AddFile(d);
				}
				else
					reader.Skip();
			}
			else
			{
				// The first non-start node (the container end tag) is consumed and ends reading,
				// leaving the reader on whatever follows.
				reader.Read();
				return;
			}
		}
	}

	/// <summary>
	/// Writes an XML subtree representing the current <see cref="EmbeddedFileCollection">EmbeddedFileCollection</see>.
	/// </summary>
	/// <param name="writer">The XmlWriter used for writing the XML subtree.</param>
	/// <param name="context">An object containing document info and helper methods used for writing the XML subtree.</param>
	public void WriteXml(System.Xml.XmlWriter writer, XmlWriteContext context)
	{
		ArgumentCheck.tgt(writer, StringResolver.GetString(-436494277));

		// An empty collection writes no element at all; ReadXml then finds a different root name
		// and leaves the collection empty.
		if (Count == 0) return;

		writer.WriteStartElement(StringResolver.GetString(-436485687));
		foreach (EmbeddedFile d in this)
			d.appc(writer, context);
		writer.WriteEndElement();
	}
}
