/*
 * Adds single-item, bulk, removal and clearing edits on top of an enumerable, filterable source.
 */
using System.Collections.Generic;

internal interface IEditableCollection<T> : IEnumerableSource<T>
{
  void AddItem(T item);
  void RemoveItem(T item);
  void Clear();
  void AddRange(IEnumerable<T> items);
}
