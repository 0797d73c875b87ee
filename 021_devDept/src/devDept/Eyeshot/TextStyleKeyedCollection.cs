using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The text styles of a model, reached by index or by name (ignoring case).
	/// </summary>
	[Serializable]
	public class TextStyleKeyedCollection : EyeshotKeyedCollection<TextStyle>
	{
		public TextStyleKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public TextStyleKeyedCollection(IEnumerable<TextStyle> collection) : base(collection, StringComparer.OrdinalIgnoreCase)
		{
		}

		protected override string GetKeyForItem(TextStyle item)
		{
			return item.Name;
		}

		/// <summary>
		/// Adds <paramref name="style"/> under <paramref name="name"/>.
		/// </summary>
		public void Add(string name, TextStyle style)
		{
			style.Name = name;
			Add(style);
		}
	}
}
