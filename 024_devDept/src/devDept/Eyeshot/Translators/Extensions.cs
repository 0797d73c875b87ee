using System;
using System.Drawing;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Helpers on files of the library's own format.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// The thumbnail of <paramref name="size"/> pixels stored in the file's header, or null when it holds none.
		/// </summary>
		public static Bitmap GetThumbnail(string fileName, int size)
		{
			throw new NotSupportedException("The header of the library's own file format is not part of this code base.");
		}
	}
}
