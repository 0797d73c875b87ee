using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept
{
	/// <summary>
	///  Compares bitmaps and produces a difference image holding the mismatched pixels.
	/// </summary>
	public static class ImageComparison
	{
		/// <summary>
		///  Compares two images. 
        /// </summary>
        /// <param name="expectedImage">The expected image.</param>
        /// <param name="actualImage">The actual image.</param>
        /// <param name="diffImage">The diff image.</param>
        /// <param name="pixelTransparency">The pixel transparency.</param>
        /// <returns>System.Double.</returns>
        public static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency = 0.3)
		{
			// Defaults to fuchsia for mismatched pixels, ignores the alpha channel, and uses 0.3
			// for pixel transparency.
			return CompareImages(expectedImage, actualImage, out diffImage, pixelTransparency, Color.Fuchsia, IgnoreType.AlphaChannel);
		}

		/// <summary>
		///  Compares two images. 
        /// </summary>
        /// <param name="expectedImage">The expected image.</param>
        /// <param name="actualImage">The actual image.</param>
        /// <param name="diffImage">The diff image.</param>
        /// <param name="pixelTransparency">The pixel transparency.</param>
        /// <param name="errorPixelColor">Color of the error pixel.</param>
        /// <returns>System.Double.</returns>
        public static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor)
		{
			return CompareImages(expectedImage, actualImage, out diffImage, pixelTransparency, errorPixelColor, IgnoreType.AlphaChannel);
		}

		/// <summary>
		/// Public overloads leave transformerType as Null and ignoreTransparentPixels as true. Only
		/// this internal overload can change them.
		/// </summary>
		internal static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor, IgnoreType ignoreType, TransformerType transformerType=TransformerType.Null, bool ignoreTransparentPixels=true)
		{
			ImageComparer diff = new ImageComparer(expectedImage, actualImage, pixelTransparency, ignoreType, errorPixelColor, transformerType, ignoreTransparentPixels);
			// Runs the comparison first, then reads the diff image and the score from the same
			// comparer.
			diff.CompareCore();
			diffImage = diff.GetDiffImage();
			return diff.GetDiffCore();
		}
	}
}
