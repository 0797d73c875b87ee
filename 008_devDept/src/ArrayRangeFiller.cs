/*
 * Sets each element of an array from a start index up to, but not including, an end index to one
 * value, after checking the array and both bounds.
 */
using System;

internal static class ArrayRangeFiller
{
	public static void FillRange<TItem>(TItem[] self, int sourceIndex,  
		int length, 
		TItem valueToSet) {
			if (self == null) throw new ArgumentNullException(ResourceStrings.GetString(984677432));
			if (sourceIndex < 0 || sourceIndex >= length) throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984677421));
			if (length > self.Length) throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984677414));

			// The second argument is an exclusive end index, not a count: sourceIndex 2 and length
			// 5 set elements 2, 3 and 4.
			for (int i = sourceIndex; i < length; i++)
				self[i] = valueToSet;
	}
}
