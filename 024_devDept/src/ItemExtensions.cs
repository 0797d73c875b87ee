using System;

internal static class ItemExtensions
{
	/// <summary>
	/// The index must lie within the list, and the item there must be a NumericObject; otherwise a
	/// ParseException is thrown.
	/// </summary>
	public static NumericObject GetItemAt(this ReadOnlyCommandList array, int index)
	{
		if (array == null)
		{
			throw new ArgumentNullException(StringTable.Get(873973870));
		}
		if (index < 0 || index >= array.GetValue().Count)
		{
			throw new ArgumentOutOfRangeException(string.Format(StringTable.Get(873973845), index, array));
		}
		NumericObject number = (object)array.GetValue()[index] as NumericObject;
		if (number != null)
		{
			return number;
		}
		throw new ParseException(string.Format(StringTable.Get(873973905), index, array));
	}
}
