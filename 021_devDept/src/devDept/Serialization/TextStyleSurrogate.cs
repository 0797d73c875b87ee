using devDept.Eyeshot;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="TextStyle"/>.
	/// </summary>
	public class TextStyleSurrogate : Surrogate<TextStyle>
	{
		public TextStyleSurrogate(TextStyle textStyle) : base(textStyle)
		{
		}

		public string Name { get; set; }

		public string FontFamilyName { get; set; }

		public string FileName { get; set; }

		public fontStyle Style { get; set; }

		public double WidthFactor { get; set; }

		protected override TextStyle ConvertToObject()
		{
			TextStyle textStyle = new TextStyle(FontFamilyName, FileName, Style, WidthFactor);
			CopyDataToObject(textStyle);
			return textStyle;
		}

		protected override void CopyDataToObject(TextStyle textStyle)
		{
			textStyle.Name = Name;
			textStyle.FontFamilyName = FontFamilyName;
			textStyle.FileName = FileName;
			textStyle.Style = Style;
			textStyle.WidthFactor = WidthFactor;
		}

		protected override void CopyDataFromObject(TextStyle textStyle)
		{
			Name = textStyle.Name;
			FontFamilyName = textStyle.FontFamilyName;
			FileName = textStyle.FileName;
			Style = textStyle.Style;
			WidthFactor = textStyle.WidthFactor;
		}

		/// <summary>
		/// A null surrogate gives a null style.
		/// </summary>
		public static implicit operator TextStyle(TextStyleSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator TextStyleSurrogate(TextStyle source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
