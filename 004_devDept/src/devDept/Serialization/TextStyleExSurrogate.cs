using devDept.Eyeshot;

namespace devDept.Serialization
{
	/// <summary>
	/// Surrogate of the text styles the DWG/DXF reader makes, read back as a TextStyleEx so the
	/// type and its xref name are kept.
	/// </summary>
	public class TextStyleExSurrogate : TextStyleSurrogate
	{
		internal TextStyleExSurrogate(TextStyle textStyle) : base(textStyle)
		{
		}

		public string XRefName { get; set; }

#pragma warning disable 618
		protected override TextStyle ConvertToObject()
		{
			TextStyleEx textStyle = new TextStyleEx(FontFamilyName, FileName, Style, WidthFactor, XRefName);
			CopyDataToObject(textStyle);
			return textStyle;
		}

		protected override void CopyDataFromObject(TextStyle textStyle)
		{
			base.CopyDataFromObject(textStyle);
			TextStyleEx ex = textStyle as TextStyleEx;
			if (ex != null)
				XRefName = ex.XRefName;
		}
#pragma warning restore 618
	}
}
