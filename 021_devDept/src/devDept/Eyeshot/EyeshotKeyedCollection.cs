using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A collection of objects that can be reached by index and by name (the key each derived
	/// collection takes from its items), attached to the environment or document that uses it.
	/// </summary>
	[Serializable]
	public abstract class EyeshotKeyedCollection<T> : KeyedCollection<string, T>
	{
		protected EyeshotKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		protected EyeshotKeyedCollection(StringComparer comparer) : base(comparer)
		{
		}

		protected EyeshotKeyedCollection(IEnumerable<T> collection, StringComparer comparer) : base(comparer)
		{
			if (collection != null)
				AddRange(collection);
		}

		/// <summary>
		/// Gets the items by key; empty while the collection has none.
		/// </summary>
		internal IDictionary<string, T> BaseDictionary => Dictionary ?? new Dictionary<string, T>(Comparer);

		/// <summary>
		/// Gets the environment the collection belongs to; null while it belongs to none.
		/// </summary>
		internal Environment Environment { get; private set; }

		/// <summary>
		/// Gets the document the collection belongs to; null while it belongs to none.
		/// </summary>
		internal Document Document { get; private set; }

		/// <summary>
		/// Attaches the collection to <paramref name="environment"/>, or detaches it when null.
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
		/// Attaches the collection to <paramref name="document"/>, or detaches it when null.
		/// </summary>
		internal virtual void SetDocument(Document document)
		{
			PrivateSetDocument(document);
		}

		private protected void PrivateSetDocument(Document document)
		{
			Document = document;
		}

		/// <summary>
		/// Gets the document as <typeparamref name="TDocument"/>; null when it is of another kind or missing.
		/// </summary>
		internal TDocument Document_Get<TDocument>() where TDocument : class
		{
			return Document as TDocument;
		}

		/// <summary>
		/// Gets the item with the given key, or the default value when there is none.
		/// </summary>
		public bool TryGetValue(string key, out T value)
		{
			if (key != null)
			{
				if (Dictionary != null)
					return Dictionary.TryGetValue(key, out value);

				foreach (T item in Items)
				{
					if (Comparer.Equals(GetKeyForItem(item), key))
					{
						value = item;
						return true;
					}
				}
			}

			value = default(T);
			return false;
		}

		/// <summary>
		/// Gets the item with the given key, which must be there, skipping the checks of the indexer
		/// where the lookup table exists.
		/// </summary>
		internal T GetItemFast(string key)
		{
			return Dictionary != null ? Dictionary[key] : this[key];
		}

		/// <summary>
		/// Adds <paramref name="item"/>, or puts it in place of the item with the same key.
		/// </summary>
		/// <returns>The index of the added item; -1 when an item was replaced.</returns>
		public new int Add(T item)
		{
			string key = GetKeyForItem(item);
			if (key != null && Contains(key))
			{
				SetItem(IndexOf(this[key]), item);
				return -1;
			}

			base.Add(item);
			return Count - 1;
		}

		/// <summary>
		/// Adds the items in order.
		/// </summary>
		public void AddRange(IEnumerable<T> collection)
		{
			foreach (T item in collection)
				Add(item);
		}

		/// <summary>
		/// Changes the key under which <paramref name="item"/> is stored; derived collections also
		/// rename what refers to it.
		/// </summary>
		internal virtual new void ChangeItemKey(T item, string newKey)
		{
			base.ChangeItemKey(item, newKey);
		}

		/// <summary>
		/// Tells whether two item names are the same; names ignore case.
		/// </summary>
		internal static bool AreEqualStrings(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Tells whether any of <paramref name="entities"/> uses the item named <paramref name="name"/>.
		/// </summary>
		protected virtual bool AreEntitiesWith(string name, IList<Entity> entities)
		{
			return false;
		}

		/// <summary>
		/// Marks for regeneration the entities that use the item named <paramref name="name"/>;
		/// returns whether any was marked.
		/// </summary>
		protected internal virtual bool ChangeEntitiesRegenMode(IEnumerable<Entity> entities, string name)
		{
			return false;
		}
	}
}
