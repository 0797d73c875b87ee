using System;

namespace devDept.Graphics
{
	/// <summary>
	/// An item of a keyed collection that holds graphics resources, freed when it leaves the collection.
	/// </summary>
	public interface IKeyedCollectionDisposableItem<T> : IKeyedCollectionItem<T>, IDisposable
	{
	}
}
