using System.Drawing;

namespace devDept
{

	public static class ImageComparison
	{
		/// <summary>
		/// Defaults: 0.3 transparency, fuchsia for differing pixels, DitherMode.Normal.
		/// </summary>
		public static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency = 0.3)
		{
			return CompareImages(expectedImage, actualImage, out diffImage, pixelTransparency, Color.Fuchsia, DitherMode.Normal);
		}
		public static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor)
		{
			return CompareImages(expectedImage, actualImage, out diffImage, pixelTransparency, errorPixelColor, DitherMode.Normal);
		}
		/// <summary>
		/// Returns the differing share reported by the differ; diffImage is set on every call that
		/// returns.
		/// </summary>
		internal static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor, DitherMode ignoreType, BlendKind transformerType = default(BlendKind), bool ignoreTransparentPixels = true)
		{
			ImageDiffer differ = new ImageDiffer(expectedImage, actualImage, pixelTransparency, ignoreType, errorPixelColor, transformerType, ignoreTransparentPixels);
			differ.Compare();
			diffImage = differ.GetResultImage();
			double percent = differ.GetDifferencePercent();
			return percent;
		}
	}
}
