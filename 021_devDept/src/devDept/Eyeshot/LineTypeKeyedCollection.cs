using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The line types (dash patterns) of a model, reached by index or by name (ignoring case).
	/// </summary>
	[Serializable]
	public class LineTypeKeyedCollection : EyeshotKeyedCollection<LinePattern>
	{
		/// <summary>
		/// Tells whether <paramref name="name"/> is one of the line type names a drawing reserves
		/// (ByLayer, ByBlock, Continuous), which are not line types of their own.
		/// </summary>
		public static bool IsReservedName(string name)
		{
			return string.Equals(name, "ByLayer", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(name, "ByBlock", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(name, "Continuous", StringComparison.OrdinalIgnoreCase);
		}

		public LineTypeKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public LineTypeKeyedCollection(IEnumerable<LinePattern> collection) : base(collection, StringComparer.OrdinalIgnoreCase)
		{
		}

		protected override string GetKeyForItem(LinePattern item)
		{
			return item.Name;
		}
	}
}
