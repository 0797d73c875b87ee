using System.Drawing;
using devDept.Eyeshot;

namespace devDept.Geometry
{
	public partial class UtilityEx
	{
		/// <summary>
		/// Encodes the image as PNG bytes (alpha kept); null for a null image.
		/// </summary>
		public static byte[] ConvertImageToBytes(Image image)
		{
			return image?.ToByteArray();
		}
	}
}
