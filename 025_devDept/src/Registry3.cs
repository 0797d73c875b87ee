/*
 * Stores stamped items of one kind, with adding and clearing plus removing, renaming or replacing
 * by name.
 */
using System.Collections.Generic;

internal interface Registry3<T> where T : IStampedItem
{
  void Add(T item);
  void Clear();
  void Remove(string name);
  void Rename(string oldName, string newName);
  void Replace(string oldName, string newName);
  IList<T> GetItems();
  NodeKind GetKind();
}
