using System.Collections.Generic;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>Shifts every item one place toward the start; the first item goes to the end.</summary>
		public static void RotateLeft<T>(IList<T> items)
		{
			if (items.Count < 2)
				return;

			T first = items[0];
			for (int i = 1; i < items.Count; i++)
				items[i - 1] = items[i];
			items[items.Count - 1] = first;
		}
	}
}
