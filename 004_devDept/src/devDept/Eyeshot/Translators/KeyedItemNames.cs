using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Renaming of the items of the keyed collections (layers, text styles, line types, blocks),
	/// whose key is their name.
	/// </summary>
	internal static class KeyedItemNames
	{
		/// <summary>Gives the item the key (name) <paramref name="key"/>.</summary>
		internal static void SetKey<T>(this IKeyedCollectionItem<T> item, string key)
		{
			((dynamic)item).Name = key;
		}
	}
}
