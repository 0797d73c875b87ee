using System;
using System.Xml;

/// <summary>
/// A collection of strings that raises the collection events of <see cref="ContainerBase"/> and is
/// read from and written to XML as one element per string, the string in an attribute.
/// </summary>
[Serializable]
internal sealed class EntryCollection2 : ContainerBase
{
   public EntryCollection2()
   {
   }

   [System.Runtime.CompilerServices.IndexerName("Item")]
   public string this[int index]
   {
      get
      {
         return AsList()[index] as string;
      }
      set
      {
         AsList()[index] = value;
      }
   }

   /// <summary>
   /// Adds a string and returns its index, or -1 for null, which is not stored.
   /// </summary>
   public int Add(string value)
   {
      return AsList().Add(value);
   }

   public void AddEntries(string[] values)
   {
      foreach (string value in values)
      {
         Add(value);
      }
   }

   public void InsertEntry(int index, string value)
   {
      AsList().Insert(index, value);
   }

   public void RemoveEntry(string value)
   {
      AsList().Remove(value);
   }

   /// <summary>
   /// Compares strings by value, case-sensitively.
   /// </summary>
   public bool Contains(string value)
   {
      return AsList().Contains(value);
   }

   public void CopyTo(string[] array, int index)
   {
      ((System.Collections.ICollection)this).CopyTo(array, index);
   }

   /// <summary>
   /// Writes one itemName element per string, the string in its attributeName attribute. With a
   /// listName the elements are wrapped in a listName element; without one they are written
   /// straight into the element being written.
   /// </summary>
   public void WriteEntries(XmlWriter writer, string listName, string itemName, string attributeName)
   {
      if (listName != null)
         writer.WriteStartElement(listName);

      for (int i = 0; i < Count; i++)
      {
         writer.WriteStartElement(itemName);
         writer.WriteAttributeString(attributeName, this[i]);
         writer.WriteEndElement();
      }

      if (listName != null)
         writer.WriteEndElement();
   }

   /// <summary>
   /// Reads what <see cref="WriteEntries"/> writes. Without a listName the reader stands on one
   /// itemName element, which is read and passed; with one it stands on the listName element,
   /// whose itemName children are read, other children skipped, and whose end tag is consumed.
   /// An item without the attribute is skipped, or fails the read when required is true.
   /// </summary>
   public bool ReadEntries(XmlReader reader, string listName, string itemName, string attributeName, bool required)
   {
      if (listName == null)
         return ReadEntry(reader, attributeName, required);

      if (reader.IsEmptyElement)
      {
         reader.Read();
         return true;
      }

      reader.Read();
      while (!reader.EOF)
      {
         if (!reader.IsStartElement())
         {
            reader.Read();
            break;
         }

         if (reader.Name != itemName)
         {
            reader.Skip();
            continue;
         }

         if (!ReadEntry(reader, attributeName, required))
            return false;
      }

      return true;
   }

   private bool ReadEntry(XmlReader reader, string attributeName, bool required)
   {
      string value = reader.GetAttribute(attributeName);
      if (value == null && required)
         return false;

      if (value != null)
         Add(value);

      reader.Skip();
      return true;
   }
}
