using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


/// <summary>
/// Plain data holder whose fields are all public and set by callers.
/// </summary>
internal sealed class ResultRecord2
{
	public SymbolEntry Data;

	public HeaderRecord Owner;

	public uint Version;

	public uint Checksum;

	public string Label;
}

internal class ElementFilter
{
	public ElementFilter()
	{
	}

	/// <summary>
	/// Accepts every id; subclasses narrow it by overriding.
	/// </summary>
	public virtual bool Accepts(uint id)
	{
		return true;
	}
}

/// <summary>
/// Read-only list holding exactly one item. Every mutator throws NotSupportedException, and any
/// index other than 0 throws IndexOutOfRangeException.
/// </summary>
internal sealed class ListEnumerable<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T item;

	public ListEnumerable(T item)
	{
		this.item = item;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return new ListEnumerable<T>.SingleItemEnumerator(this.item);
	}

	int ICollection.Count
	{
		get
		{
			return 1;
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
			return this;
		}
	}

	/// <summary>
	/// Writes the item only at index, with no check beyond the array's own bounds.
	/// </summary>
	void ICollection.CopyTo(Array array, int index)
	{
		array.SetValue(this.item, index);
	}

	object IList.this[int index]
	{
		get
		{
			if (index != 0)
			{
				throw new IndexOutOfRangeException();
			}

			return this.item;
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

	/// <summary>
	/// value is cast to T, so an object of another type throws InvalidCastException rather than
	/// returning false.
	/// </summary>
	bool IList.Contains(object value)
	{
		return EqualityComparer<T>.Default.Equals(this.item, (T)value);
	}

	int IList.IndexOf(object value)
	{
		if (!EqualityComparer<T>.Default.Equals(this.item, (T)value))
		{
			return -1;
		}

		return 0;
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
		return new ListEnumerable<T>.SingleItemEnumerator(this.item);
	}

	int IReadOnlyCollection<T>.Count
	{
		get
		{
			return 1;
		}
	}

	T IReadOnlyList<T>.this[int index]
	{
		get
		{
			if (index != 0)
			{
				throw new IndexOutOfRangeException();
			}

			return this.item;
		}
	}

	int ICollection<T>.Count
	{
		get
		{
			return 1;
		}
	}

	bool ICollection<T>.IsReadOnly
	{
		get
		{
			return true;
		}
	}

	void ICollection<T>.Add(T value)
	{
		throw new NotSupportedException();
	}

	void ICollection<T>.Clear()
	{
		throw new NotSupportedException();
	}

	bool ICollection<T>.Contains(T value)
	{
		return EqualityComparer<T>.Default.Equals(this.item, value);
	}

	void ICollection<T>.CopyTo(T[] array, int index)
	{
		array[index] = this.item;
	}

	bool ICollection<T>.Remove(T value)
	{
		throw new NotSupportedException();
	}

	T IList<T>.this[int index]
	{
		get
		{
			if (index != 0)
			{
				throw new IndexOutOfRangeException();
			}

			return this.item;
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	int IList<T>.IndexOf(T value)
	{
		if (!EqualityComparer<T>.Default.Equals(this.item, value))
		{
			return -1;
		}

		return 0;
	}

	void IList<T>.Insert(int index, T value)
	{
		throw new NotSupportedException();
	}

	void IList<T>.RemoveAt(int index)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Current returns the item even before MoveNext. MoveNext succeeds once and Reset rearms it.
	/// Each GetEnumerator call creates a new one, so enumerations are independent.
	/// </summary>
	private sealed class SingleItemEnumerator : IDisposable, IEnumerator, IEnumerator<T>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T item;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool moved;

		public SingleItemEnumerator(T item)
		{
			this.item = item;
		}

		object IEnumerator.Current
		{
			get
			{
				return this.item;
			}
		}

		T IEnumerator<T>.Current
		{
			get
			{
				return this.item;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (!this.moved)
			{
				return this.moved = true;
			}

			return false;
		}

		void IEnumerator.Reset()
		{
			this.moved = false;
		}

		void IDisposable.Dispose()
		{
		}
	}
}

