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
