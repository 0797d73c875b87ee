using System;
using devDept.Eyeshot;

namespace devDept.Serialization
{
	/// <summary>
	/// Surrogate of the older extended text style: adds its cross-reference name.
	/// </summary>
	public class TextStyleExSurrogate : TextStyleSurrogate
	{
		internal TextStyleExSurrogate(TextStyle textStyle) : base(textStyle)
		{
		}

		public string XRefName { get; set; }

#pragma warning disable CS0618 // The extended style is kept obsolete so that older files still read.
		protected override TextStyle ConvertToObject()
		{
			TextStyleEx textStyle = new TextStyleEx(FontFamilyName, FileName, Style, WidthFactor, XRefName);
			CopyDataToObject(textStyle);
			return textStyle;
		}

		protected override void CopyDataFromObject(TextStyle textStyle)
		{
			XRefName = ((TextStyleEx)textStyle).XRefName;

			base.CopyDataFromObject(textStyle);
		}
#pragma warning restore CS0618
	}
}
