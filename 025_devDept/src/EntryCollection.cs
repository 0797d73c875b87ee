using System;
using System.Xml;

/// <summary>
/// Represents a collection of DataGroups.
/// </summary>
[Serializable]
internal sealed class EntryCollection : ContainerBase
{
   #region Constructors 

   public EntryCollection()
   {            
   }

   #endregion

   #region Indexers

   [System.Runtime.CompilerServices.IndexerName("Item")]
   [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
   public DataEntry this[int index]
   {
      get
      {
         return AsList()[index] as DataEntry;
      }
      set
      {
         AsList()[index] = value;
      }
   }
   #endregion

   #region Methods 

   /// <summary>
   /// Gets the contents of a data group.
   /// </summary>
   public byte[] GetData(string name)
   {
      int index = IndexOfName(name);
      // A missing name yields null rather than throwing.
      if (index == -1)
         return null;

      DataEntry data = (DataEntry)AsList()[index];
      return data.GetData();
   }

   /// <summary>
   /// Sets the contents of a data group.
   /// </summary>
   public void SetData(string name, byte[] p)
   {
      int index = IndexOfName(name);
      // A missing name appends a new entry at the end; an existing entry keeps its position and
      // only its contents change.
      if (index == -1)
      {
         Add2(name, p);
         return;
      }

      DataEntry data = (DataEntry)AsList()[index];
      data.SetData(p);
   }

   /// <summary>
   /// Adds a data group to this object.
   /// </summary>
   public int Add3(DataEntry group)
   {
      // No name check here: adding directly can create two entries with the same name, and
      // IndexOfName will then only ever find the first.
      return AsList().Add(group);
   }

   /// <summary>
   /// Adds a datagroup to this object, overwriting it if it's already there.
   /// </summary>
   public void AddOrReplace(DataEntry group)
   {
      // A null entry is ignored rather than added.
      if (group == null)
         return;

      int idx = IndexOfName(group.GetName());
      if (idx == -1)
      {
         Add3(group);
         return;
      }

      // Replacing keeps the old entry's index, so list order is preserved.
      this[idx] = group;
   }

   /// <summary>
   /// Adds a datagroup with the specified name and value.
   /// </summary>
   public DataEntry Add2(string name, byte[] p)
   {
      DataEntry data = new DataEntry(name, p);
      AsList().Add(data);

      return data;
   }

   /// <summary>
   /// Adds multiple data groups to this object.
   /// </summary>
   public void AddRange(DataEntry[] groups)
   {
      if (groups == null)
         return;

      foreach (DataEntry datum in groups)
      {
         Add3(datum);
      }
   }

   /// <summary>
   /// Adds multiple data groups to this object.
   /// </summary>
   public void AddRange(EntryCollection groups)
   {
      if (groups == null)
         return;

      // Enumerating the argument while adding to this list throws if both are the same collection.
      foreach (DataEntry datum in groups)
      {
         Add3(datum);
      }
   }

   /// <summary>
   /// Inserts a data group into this object.
   /// </summary>
   public void Insert2(int index, DataEntry value)
   {
      AsList().Insert(index, value);
   }

   /// <summary>
   /// Removes a data group from this object.
   /// </summary>
   public void Remove2(DataEntry group)
   {
      AsList().Remove(group);
   }

   /// <summary>
   /// Copies the data groups in this oject to an array.
   /// </summary>
   public void CopyTo2(DataEntry[] array, int index)
   {
      AsList().CopyTo(array, index);
   }

   /// <summary>
   /// Gets the index of a data group in this object.
   /// </summary>
   public int IndexOf2(DataEntry group)
   {
      return AsList().IndexOf(group);
   }

   /// <summary>
   /// Gets the index of a datagroup with the same name.
   /// </summary>
   public int IndexOfName(string name)
   {
      for (int i = 0; i < Count; i++)
      {
         // Names match case-insensitively, so "Mesh" and "MESH" find the same entry; the first
         // match in list order wins.
         if (string.Compare(name, this[i].GetName(), true) == 0)
            return i;
      }

      return -1;
   }

   /// <summary>
   /// Determines whether this object contains a data group.
   /// </summary>
   public bool Contains2(DataEntry group)
   {
      return AsList().Contains(group);
   }

   /// <summary>
   /// Determines whether this object contains a datagroup with the specified name.
   /// </summary>
   public bool ContainsName(string name)
   {
      return IndexOfName(name) != -1;
   }

   public void ReadXml(System.Xml.XmlReader reader)
   {
      CallerGuard.ThrowIfNull(reader, StringLookup.GetString(1159763749));

      // Loading replaces the contents rather than appending to them.
      if (Count > 0)
         Clear();

      reader.MoveToContent();
      // If the current element is not the container element, nothing is read and the collection
      // stays empty, since it was cleared above.
      if (reader.Name != StringLookup.GetString(1159783967))
         return;

      reader.Read();

      // Loop stops on EOF or on the first non-start node, normally the container's end tag; that
      // end tag is consumed so the caller's reader sits past the container.
      while (!reader.EOF)
      {
         if (reader.IsStartElement())
         {
            if (reader.Name == StringLookup.GetString(1159783393))
            {
               DataEntry data = new DataEntry();

               data.ReadXml(reader);

               Add3(data);
            }
            else
            {
               // Unknown child elements are skipped whole, subtree included, so foreign content
               // does not stop the load.
               reader.Skip();
            }
         }
         else
         {
            reader.Read();
            break;
         }
      }

   }

   /// <summary>
   /// Serializes the collection to XML format.
   /// </summary>
   public void WriteXml(System.Xml.XmlWriter writer, SaveOptions context)
   {
      CallerGuard.ThrowIfNull(writer, StringLookup.GetString(1159763521));

      // An empty collection writes no container element at all; ReadXml then leaves the collection
      // empty, so the two sides agree.
      if (Count == 0)
         return;

      writer.WriteStartElement(StringLookup.GetString(1159783967));

      foreach (DataEntry datum in this)
      {
         datum.WriteXml(writer, context);
      }

      writer.WriteEndElement();
   }

   #endregion
}
