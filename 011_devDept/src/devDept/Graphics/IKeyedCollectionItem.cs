namespace devDept.Graphics
{
	/// <summary>
	/// An item of a keyed collection: its key is its name.
	/// </summary>
	public interface IKeyedCollectionItem<T>
	{
		/// <summary>
		/// Gets the key of the item in its collection.
		/// </summary>
		string GetKey();
	}
}
