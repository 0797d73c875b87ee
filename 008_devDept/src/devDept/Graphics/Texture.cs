/*
 * Abstract base for textures built from System.Drawing bitmaps. It keeps the assigned image as
 * encoded bytes plus the opaque color of its first pixel. It also supplies helpers that fit bitmap
 * sizes to powers of two within the render context's maximum texture size. AssignImage turns any
 * Image into a Bitmap, encodes it with UtilityEx.ConvertImageToBytes and disposes whatever bitmap
 * it owns. The IDisposable Load overload casts and forwards to the abstract Bitmap overload that
 * subclasses implement. MakePowerOfTwo and TextureMosaic use the rounding helpers to choose sizes
 * before upload.
 */
using System;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.Serialization;
using devDept.Geometry;
using Color = System.Drawing.Color;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace devDept.Graphics
{
	[Serializable]
	public abstract class Texture : TextureBase
	{
		#region constructors and destructors
		protected Texture()
		{
		}

		/// <summary>
		/// Deserialization constructor; all restored state is handled by the base class.
		/// </summary>
		protected Texture(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion

		#region overridden public functions

		public abstract override void Load(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false);

		#endregion

		#region properties

		/// <summary>
		/// The texture image as PNG bytes, null when no image is assigned.
		/// </summary>
		public byte[] Bitmap { get; protected set; }

		/// <summary>
		/// Opaque color of the image's first pixel (black without an image).
		/// </summary>
		public Color FirstPixelColor { get; protected set; }

		#endregion

		#region private and protected methods

		internal void AssignImage(System.Windows.Media.ImageSource img)
		{
			var bitmap = RenderContextUtility.ConvertImage(img);
			// The bitmap converted from the WPF image is owned here, so it is always disposed
			// after encoding.
			AssignImage(bitmap, true);
		}

		private void SetImage(byte[] image)
		{
			Bitmap = image;
		}

		internal void AssignImage(Image bitmap, bool disposeBitmap)
		{
			Bitmap bitmapImage;
			// A null image passes through this branch, leaving Bitmap set from a null conversion
			// and FirstPixelColor black.
			if (bitmap is Bitmap || bitmap == null)
			{
				bitmapImage = (Bitmap)bitmap;
			}
			else
			{
				bitmapImage = new Bitmap(bitmap);
				// The rasterized copy belongs to this method, so it is disposed regardless of the
				// caller's flag; the caller's original Image is left alone.
				disposeBitmap = true;
			}

			var image = UtilityEx.ConvertImageToBytes(bitmapImage);
			SetImage(image);
			if (bitmapImage != null)
				FirstPixelColor = Color.FromArgb(255, bitmapImage.GetPixel(0, 0));
			else
				FirstPixelColor = Color.Black;
			if (disposeBitmap)
				bitmapImage?.Dispose();
		}

		public override void Load(RenderContextBase renderContext, IDisposable bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			// A non-null argument that is not a Bitmap makes this cast throw.
			Load(renderContext, (Bitmap)bitmap, minFunc, magFunc, anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
		}

		/// <summary>
		/// Pads or shrinks a bitmap to power-of-two sides; on padding the original is drawn
		/// unscaled at the top-left, so the extra area stays blank, while shrinking rescales the
		/// whole image. result may be the input itself, so callers must not dispose both.
		/// </summary>
		private protected static void ResizeBitmap(RenderContextBase renderContext, Bitmap bitmap, out Bitmap result, bool makeBigger)
		{
			var w = bitmap.Width;
			var h = bitmap.Height;

			bool resizeWidth;
			bool resizeHeight;

			if (makeBigger)
			{
				resizeWidth = MakePowerOfTwoBigger(renderContext, ref w);
				resizeHeight = MakePowerOfTwoBigger(renderContext, ref h);
			}
			else
			{
				resizeWidth = MakePowerOfTwoSmaller(renderContext, ref w);
				resizeHeight = MakePowerOfTwoSmaller(renderContext, ref h);
			}

			if (resizeWidth || resizeHeight)
			{
				try
				{
					if (makeBigger)
					{
						result = new Bitmap(w, h, bitmap.PixelFormat);
						using var graphics = System.Drawing.Graphics.FromImage(result);
						graphics.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
					}
					else
						result = new Bitmap(bitmap, w, h);
					// Leaves before the fallback below; any failure while creating the new bitmap
					// falls through to it.
					return;
				}
				catch (Exception)
				{
					// ignore
				}
			}

			// Reached when no side changed or resizing threw: the caller gets the original bitmap.
			result = bitmap;
		}

		/// <summary>
		/// Rounds size up to a power of two, no larger than the biggest texture the context takes.
		/// Returns true when the size changed.
		/// </summary>
		internal static bool MakePowerOfTwoBigger(RenderContextBase renderContext, ref int size)
		{
			// Example with max 4096: 300 becomes 512 (true), 256 stays 256 (false), 5000 stops at
			// 4096 (true); 0 becomes 1.
			int max = renderContext.MaxTextureSize();
			int p = 1;
			while (p < size && p < max)
				p <<= 1;

			bool changed = p != size;
			size = p;
			return changed;
		}

		/// <summary>
		/// Rounds size down to a power of two, no larger than the biggest texture the context takes.
		/// Returns true when the size changed.
		/// </summary>
		internal static bool MakePowerOfTwoSmaller(RenderContextBase renderContext, ref int size)
		{
			// Example with max 4096: 300 becomes 256 (true), 512 stays 512 (false), 5000 becomes
			// 4096 (true); 0 or 1 both end as 1.
			int max = renderContext.MaxTextureSize();
			int p = 1;
			while (p * 2 <= size && p * 2 <= max)
				p <<= 1;

			bool changed = p != size;
			size = p;
			return changed;
		}

		public static byte[] BitmapFromColors(Color[] colorTable)
		{
			// One-pixel-high strip with one pixel per color; an empty table gives width 0, which
			// the Bitmap constructor rejects with an ArgumentException.
			Bitmap bitmap = new Bitmap(colorTable.Length, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			try
			{
				for (int i = 0; i < colorTable.Length; i++)
				{
					bitmap.SetPixel(i, 0, colorTable[i]);
				}
				return UtilityEx.ConvertImageToBytes(bitmap);
			}
			finally
			{
				bitmap.Dispose();
			}
		}


		public static Bitmap MakePowerOfTwo(RenderContextBase renderContext, Bitmap bitmap)
		{
			var max = renderContext.MaxTextureSize();
			Bitmap resizedBitmap;
			// Only shrinks when the context lacks non-power-of-two support or a side exceeds the
			// maximum; otherwise the same instance is returned.
			if (!renderContext.TextureNonPowerOfTwo || bitmap.Width > max || bitmap.Height > max)
				ResizeBitmap(renderContext, bitmap, out resizedBitmap, false);
			else
				resizedBitmap = bitmap;
			return resizedBitmap;
		}
		#endregion
	}
}
