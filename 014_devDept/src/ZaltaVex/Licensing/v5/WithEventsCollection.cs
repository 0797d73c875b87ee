using System;
using System.Collections;
using System.ComponentModel;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// What changed in a WithEventsCollection: the action, the element and its index.
	/// </summary>
	[Serializable]
	internal sealed class CollectionEventArgs : EventArgs
	{
		public CollectionEventArgs(CollectionChangeAction action, object element, int index)
		{
			Action = action;
			Element = element;
			Index = index;
		}

		public CollectionChangeAction Action { get; }

		public object Element { get; }

		/// <summary>
		/// The element, under the name the insert hooks read.
		/// </summary>
		public object Value
		{
			get { return Element; }
		}

		public int Index { get; }
	}

	/// <summary>
	/// Base of the licence collections. Every change made through InnerList (also reached as List and
	/// GetInnerList) first passes OnInsert or OnRemove, where a subclass can check the element (and
	/// throw to refuse it), and is then reported by CollectionChanged.
	/// </summary>
	[Serializable]
	internal abstract class WithEventsCollection : ICollection
	{
		private readonly ArrayList items = new ArrayList();

		[NonSerialized]
		private HookedList hooked;

		[field: NonSerialized]
		public event EventHandler<CollectionEventArgs> CollectionChanged;

		protected IList InnerList
		{
			get { return hooked ?? (hooked = new HookedList(this)); }
		}

		protected IList List
		{
			get { return InnerList; }
		}

		protected IList GetInnerList()
		{
			return InnerList;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public void Clear()
		{
			InnerList.Clear();
		}

		public void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public void CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return items.SyncRoot; }
		}

		protected virtual void OnInsert(CollectionEventArgs e)
		{
		}

		protected virtual void OnRemove(CollectionEventArgs e)
		{
		}

		protected virtual void OnCollectionChanged(CollectionEventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		private void Insert(int index, object value)
		{
			CollectionEventArgs e = new CollectionEventArgs(CollectionChangeAction.Add, value, index);
			OnInsert(e);
			items.Insert(index, value);
			OnCollectionChanged(e);
		}

		private void RemoveItem(int index)
		{
			CollectionEventArgs e = new CollectionEventArgs(CollectionChangeAction.Remove, items[index], index);
			OnRemove(e);
			items.RemoveAt(index);
			OnCollectionChanged(e);
		}

		/// <summary>
		/// The list view handed to subclasses: reads go to the items, changes through the hooks.
		/// </summary>
		private sealed class HookedList : IList
		{
			private readonly WithEventsCollection owner;

			public HookedList(WithEventsCollection owner)
			{
				this.owner = owner;
			}

			public object this[int index]
			{
				get { return owner.items[index]; }
				set
				{
					owner.RemoveItem(index);
					owner.Insert(index, value);
				}
			}

			public bool IsReadOnly
			{
				get { return false; }
			}

			public bool IsFixedSize
			{
				get { return false; }
			}

			public int Count
			{
				get { return owner.items.Count; }
			}

			public object SyncRoot
			{
				get { return owner.items.SyncRoot; }
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public int Add(object value)
			{
				int index = owner.items.Count;
				owner.Insert(index, value);
				return index;
			}

			public void Clear()
			{
				for (int i = owner.items.Count - 1; i >= 0; i--)
				{
					owner.RemoveItem(i);
				}
			}

			public bool Contains(object value)
			{
				return owner.items.Contains(value);
			}

			public int IndexOf(object value)
			{
				return owner.items.IndexOf(value);
			}

			public void Insert(int index, object value)
			{
				owner.Insert(index, value);
			}

			public void Remove(object value)
			{
				int index = owner.items.IndexOf(value);
				if (index >= 0)
				{
					owner.RemoveItem(index);
				}
			}

			public void RemoveAt(int index)
			{
				owner.RemoveItem(index);
			}

			public void CopyTo(Array array, int index)
			{
				owner.items.CopyTo(array, index);
			}

			public IEnumerator GetEnumerator()
			{
				return owner.items.GetEnumerator();
			}
		}
	}
}
