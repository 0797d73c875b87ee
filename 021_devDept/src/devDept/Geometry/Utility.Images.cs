using System.Drawing;
using System.IO;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Loads the image of a file through a copy of its bytes, so the file is not kept locked
		/// while the bitmap lives.
		/// </summary>
		public static Bitmap LoadBitmapWithoutLockingFile(string fileName)
		{
			return new Bitmap(new MemoryStream(File.ReadAllBytes(fileName)));
		}

		/// <summary>
		/// The color of red, green, blue and alpha components in 0..1, each scaled by 255 and
		/// clamped to 0..255.
		/// </summary>
		public static Color FloatArrayToColor(float[] components)
		{
			int red = (int)(components[0] * 255f);
			int green = (int)(components[1] * 255f);
			int blue = (int)(components[2] * 255f);
			int alpha = (int)(components[3] * 255f);
			LimitRange(0, ref red, 255);
			LimitRange(0, ref green, 255);
			LimitRange(0, ref blue, 255);
			LimitRange(0, ref alpha, 255);
			return Color.FromArgb(alpha, red, green, blue);
		}
	}
}
