using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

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
		/// Gives a text whose style is not in the collection the first style; other entities are left as they are.
		/// </summary>
		internal void SelectTextStyleAccordingToEntityTextStyleName(Entity entity)
		{
			Text text = entity as Text;
			if (text != null && Count > 0 && (string.IsNullOrEmpty(text.StyleName) || !Contains(text.StyleName)))
				text.StyleName = this[0].Name;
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
