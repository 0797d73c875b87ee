/*
 * Fetches a Vector2D either by position index or by key.
 */
using RawGeometry;

internal interface IIndexedLookup
{
	Vector2D GetByIndex(int index);

	Vector2D GetByKey(int key);
}
