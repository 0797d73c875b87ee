using System;
using System.IO;
using System.Runtime.Serialization;

namespace devDept.Eyeshot
{
	/// <summary>
	/// How texts are written: the font family (or the SHX shape file) and style of their
	/// characters, and how much wider than high the characters are drawn.
	/// </summary>
	[Serializable]
	public class TextStyle : devDept.Graphics.IKeyedCollectionItem<TextStyle>, ICloneable, ISerializable
	{
		/// <summary>
		/// Name of the style a new model's texts use.
		/// </summary>
		public const string DefaultTextStyleName = "Default";

		/// <param name="fontFamily">Name of the font family.</param>
		/// <param name="fileName">Path of the font file; an SHX shape file makes an SHX style.</param>
		/// <param name="style">Style of the characters.</param>
		/// <param name="scale">Width factor of the characters.</param>
		public TextStyle(string fontFamily, string fileName, fontStyle style, double scale = 1)
		{
			FontFamilyName = fontFamily;
			FileName = fileName;
			Style = style;
			WidthFactor = scale;
		}

		public TextStyle(TextStyle another) : this(another.FontFamilyName, another.FileName, another.Style, another.WidthFactor)
		{
			Name = another.Name;
		}

		protected TextStyle(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString(nameof(Name));
			FontFamilyName = info.GetString(nameof(FontFamilyName));
			FileName = info.GetString(nameof(FileName));
			Style = (fontStyle)info.GetValue(nameof(Style), typeof(fontStyle));
			WidthFactor = info.GetDouble(nameof(WidthFactor));
		}

		/// <summary>
		/// Gets or sets the name the style is kept under in its collection.
		/// </summary>
		public string Name { get; set; }

		public string GetKey()
		{
			return Name;
		}

		public string FontFamilyName { get; set; }

		public string FileName { get; set; }

		public fontStyle Style { get; set; }

		public double WidthFactor { get; set; }

		/// <summary>
		/// Whether the characters come from an SHX shape file rather than a font family.
		/// </summary>
		public bool IsSHX()
		{
			return !string.IsNullOrEmpty(FileName) && string.Equals(Path.GetExtension(FileName), ".shx", StringComparison.OrdinalIgnoreCase);
		}

		public virtual object Clone()
		{
			return new TextStyle(this);
		}

		/// <summary>
		/// Returns the serializable copy of this style; derived styles return their own.
		/// </summary>
		public virtual devDept.Serialization.TextStyleSurrogate ConvertToSurrogate()
		{
			return new devDept.Serialization.TextStyleSurrogate(this);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(nameof(Name), Name);
			info.AddValue(nameof(FontFamilyName), FontFamilyName);
			info.AddValue(nameof(FileName), FileName);
			info.AddValue(nameof(Style), Style);
			info.AddValue(nameof(WidthFactor), WidthFactor);
		}
	}
}
