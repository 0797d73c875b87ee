using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A keyed collection whose items hold graphics resources: removed items are disposed when
	/// <see cref="DisposeItems"/> is set, and disposing the collection disposes them all.
	/// </summary>
	[Serializable]
	public abstract class EyeshotDisposableKeyedCollection<T> : EyeshotKeyedCollection<T>, IDisposable where T : IDisposable
	{
		protected EyeshotDisposableKeyedCollection()
		{
		}

		protected EyeshotDisposableKeyedCollection(StringComparer comparer) : base(comparer)
		{
		}

		protected EyeshotDisposableKeyedCollection(IEnumerable<T> collection, StringComparer comparer) : base(collection, comparer)
		{
		}

		/// <summary>
		/// Gets or sets whether items are disposed when they are removed from the collection.
		/// </summary>
		public bool DisposeItems { get; set; } = true;

		protected override void RemoveItem(int index)
		{
			T item = this[index];
			base.RemoveItem(index);

			if (DisposeItems)
				item.Dispose();
		}

		/// <summary>
		/// Frees the resources of every item; the items stay in the collection.
		/// </summary>
		public virtual void Dispose()
		{
			foreach (T item in Items)
				item.Dispose();
		}
	}
}
