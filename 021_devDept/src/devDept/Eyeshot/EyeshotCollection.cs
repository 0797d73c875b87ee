using System;
using System.Collections;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A list attached to the document (and through it the workspace) that uses it. Adding and
	/// inserting pass each item to <see cref="InsertGeneric"/> (a range to
	/// <see cref="PrepareForAddRange"/>) before it enters the list, so derived lists can prepare
	/// their items; every change can be overridden.
	/// </summary>
	[Serializable]
	public class EyeshotCollection<T> : IList<T>, IReadOnlyList<T>
	{
		/// <summary>
		/// The items, in order.
		/// </summary>
		protected internal List<T> baseList;

		[NonSerialized]
		private Document document;

		public EyeshotCollection()
		{
			baseList = new List<T>();
		}

		public EyeshotCollection(IEnumerable<T> collection)
		{
			baseList = new List<T>(collection);
		}

		/// <summary>
		/// Gets the environment the list belongs to; null while it belongs to none.
		/// </summary>
		[field: NonSerialized]
		internal Environment Environment { get; private set; }

		/// <summary>
		/// Attaches the list to <paramref name="environment"/>, or detaches it when null.
		/// </summary>
		internal virtual void AssignEnvironment(Environment environment)
		{
			Environment = environment;
		}

		/// <summary>
		/// Same as <see cref="AssignEnvironment"/>.
		/// </summary>
		internal void SetParent(Environment environment)
		{
			AssignEnvironment(environment);
		}

		/// <summary>
		/// Gets the document the list belongs to; null while it belongs to none.
		/// </summary>
		internal Document Document => document;

		/// <summary>
		/// Attaches the list to <paramref name="doc"/>, or detaches it when null.
		/// </summary>
		internal virtual void SetDocument(Document doc)
		{
			document = doc;
		}

		/// <summary>
		/// Gets the workspace of the document the list belongs to; null when there is none.
		/// </summary>
		internal IWorkspaceInternal GetWorkspace()
		{
			return document?.workspace;
		}

		/// <summary>
		/// Called for each item before it is added or inserted.
		/// </summary>
		internal virtual void InsertGeneric(T item, RegenOptions options = null, RegenMode mode = default(RegenMode), int timeLimit = 0)
		{
		}

		/// <summary>
		/// Called for a range of items before they are added or inserted.
		/// </summary>
		internal virtual void PrepareForAddRange(IList<T> items, RegenOptions options = null, RegenMode mode = default(RegenMode), int timeLimit = 0)
		{
			foreach (T item in items)
				InsertGeneric(item, options, mode, timeLimit);
		}

		public virtual T this[int index]
		{
			get { return baseList[index]; }
			set
			{
				InsertGeneric(value);
				baseList[index] = value;
			}
		}

		public int Count => baseList.Count;

		public bool IsReadOnly => false;

		public virtual void Add(T item)
		{
			InsertGeneric(item);
			baseList.Add(item);
		}

		/// <summary>
		/// Adds the item, regenerated as <paramref name="options"/> tell.
		/// </summary>
		public void Add(T item, RegenOptions options)
		{
			InsertGeneric(item, options);
			baseList.Add(item);
		}

		public virtual void AddRange(IEnumerable<T> collection)
		{
			List<T> items = new List<T>(collection);
			PrepareForAddRange(items);
			baseList.AddRange(items);
		}

		public virtual void Insert(int index, T item)
		{
			InsertGeneric(item);
			baseList.Insert(index, item);
		}

		public virtual void InsertRange(int index, IEnumerable<T> collection)
		{
			List<T> items = new List<T>(collection);
			PrepareForAddRange(items);
			baseList.InsertRange(index, items);
		}

		public virtual bool Remove(T item)
		{
			int index = baseList.IndexOf(item);
			if (index < 0)
				return false;

			RemoveAt(index);
			return true;
		}

		public virtual void RemoveAt(int index)
		{
			baseList.RemoveAt(index);
		}

		public virtual void RemoveRange(int index, int count)
		{
			baseList.RemoveRange(index, count);
		}

		public virtual int RemoveAll(Predicate<T> match)
		{
			return baseList.RemoveAll(match);
		}

		public virtual void Clear()
		{
			baseList.Clear();
		}

		public bool Contains(T item) => baseList.Contains(item);

		public int IndexOf(T item) => baseList.IndexOf(item);

		public List<T> FindAll(Predicate<T> match) => baseList.FindAll(match);

		public void CopyTo(T[] array, int arrayIndex) => baseList.CopyTo(array, arrayIndex);

		public T[] ToArray() => baseList.ToArray();

		public IEnumerator<T> GetEnumerator() => baseList.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => baseList.GetEnumerator();
	}

	/// <summary>
	/// An <see cref="EyeshotCollection{T}"/> whose items hold graphics resources: disposing the
	/// list disposes them all. Removing an item leaves its disposal to the derived list.
	/// </summary>
	[Serializable]
	public class EyeshotDisposableCollection<T> : EyeshotCollection<T>, IDisposable where T : IDisposable
	{
		public EyeshotDisposableCollection()
		{
		}

		public EyeshotDisposableCollection(IEnumerable<T> collection) : base(collection)
		{
		}

		/// <summary>
		/// Frees the resources of every item; the items stay in the list.
		/// </summary>
		public virtual void Dispose()
		{
			foreach (T item in baseList)
				item.Dispose();
		}
	}

	/// <summary>
	/// How the items added to a list are regenerated: at once, or left for the next draw.
	/// </summary>
	public enum RegenMode
	{
		Immediate,
		Deferred
	}
}
