using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace devDept.Geometry
{
	public partial class UtilityEx
	{
		/// <summary>
		/// Encodes the image as PNG bytes (alpha kept); null for a null image.
		/// </summary>
		public static byte[] ConvertImageToBytes(Image image)
		{
			if (image == null)
				return null;

			using (var stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}
	}
}
