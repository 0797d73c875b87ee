/*
 * Read-only list view over a T array that implements the generic and non-generic list and
 * collection interfaces, all explicitly, so its members can be reached only through an interface
 * reference. Reads, searches and copies are forwarded to the array, and every mutating member
 * throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ReadOnlyArray<T> : IList, ICollection, IEnumerable, IReadOnlyList<T>, IReadOnlyCollection<T>, IEnumerable<T>, IList<T>, ICollection<T>
{
	public ReadOnlyArray(T[] items)
	{
		// Keeps the array reference itself, so later writes to the source array show through this
		// view; a null array makes Count and enumeration throw.
		this.items = items;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.items.GetEnumerator();
	}

	int ICollection.Count
	{
		get
		{
			return this.items.Length;
		}
	}

	bool ICollection.IsSynchronized
	{
		get
		{
			return false;
		}
	}

	object ICollection.SyncRoot
	{
		get
		{
			// SyncRoot is the wrapper itself, not the underlying array.
			return this;
		}
	}

	void ICollection.CopyTo(Array array, int index)
	{
		((ICollection)this.items).CopyTo(array, index);
	}

	object IList.this[int index]
	{
		get
		{
			// Out-of-range indices throw IndexOutOfRangeException from the array access, in every
			// indexer.
			return this.items[index];
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	bool IList.IsFixedSize
	{
		get
		{
			// IsFixedSize and IsReadOnly both report true, matching the throwing mutators.
			return true;
		}
	}

	bool IList.IsReadOnly
	{
		get
		{
			return true;
		}
	}

	int IList.Add(object value)
	{
		throw new NotSupportedException();
	}

	void IList.Clear()
	{
		throw new NotSupportedException();
	}

	bool IList.Contains(object value)
	{
		// Contains and IndexOf use the array's own list behaviour; IndexOf returns -1 when the
		// value is absent.
		return ((IList)this.items).Contains(value);
	}

	int IList.IndexOf(object value)
	{
		return ((IList)this.items).IndexOf(value);
	}

	void IList.Insert(int index, object value)
	{
		throw new NotSupportedException();
	}

	void IList.Remove(object value)
	{
		throw new NotSupportedException();
	}

	void IList.RemoveAt(int index)
	{
		throw new NotSupportedException();
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return ((IEnumerable<T>)this.items).GetEnumerator();
	}

	int IReadOnlyCollection<T>.Count
	{
		get
		{
			return this.items.Length;
		}
	}

	T IReadOnlyList<T>.this[int index]
	{
		get
		{
			return this.items[index];
		}
	}

	int ICollection<T>.Count
	{
		get
		{
			return this.items.Length;
		}
	}

	bool ICollection<T>.IsReadOnly
	{
		get
		{
			return true;
		}
	}

	void ICollection<T>.Add(T item)
	{
		throw new NotSupportedException();
	}

	void ICollection<T>.Clear()
	{
		throw new NotSupportedException();
	}

	bool ICollection<T>.Contains(T item)
	{
		return ((ICollection<T>)this.items).Contains(item);
	}

	void ICollection<T>.CopyTo(T[] array, int arrayIndex)
	{
		((ICollection<T>)this.items).CopyTo(array, arrayIndex);
	}

	bool ICollection<T>.Remove(T item)
	{
		throw new NotSupportedException();
	}

	T IList<T>.this[int index]
	{
		get
		{
			return this.items[index];
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	int IList<T>.IndexOf(T item)
	{
		return ((IList<T>)this.items).IndexOf(item);
	}

	void IList<T>.Insert(int index, T item)
	{
		throw new NotSupportedException();
	}

	void IList<T>.RemoveAt(int index)
	{
		throw new NotSupportedException();
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T[] items;
}
