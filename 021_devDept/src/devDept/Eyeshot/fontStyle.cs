using System;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The style of the characters of a text font, with the values of the framework's font style.
	/// </summary>
	[Flags]
	public enum fontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}
}
