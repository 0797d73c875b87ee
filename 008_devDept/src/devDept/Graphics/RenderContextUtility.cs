/*
 * Converts colors, points and images between System.Drawing and WPF types so graphics code can
 * pass values between the two APIs. All members are static and share no state. Brush-to-color
 * conversion and brush comparisons go through BrushColorConverter and compare packed ARGB values.
 * Images are converted by copying pixels directly, by going through a GDI bitmap handle that is
 * released after use, or by re-encoding as BMP through a memory stream.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;
using devDept.Geometry;
using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using PointM = System.Drawing.Point;
using RectangleM = System.Drawing.Rectangle;

namespace devDept.Graphics
{
	public class RenderContextUtility
	{
		#region static public functions

		/// <summary>
		/// P/Invoke that frees a GDI object; ConvertImage(Bitmap) calls it in a finally block on
		/// the handle from GetHbitmap.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		public static extern IntPtr DeleteObject(IntPtr bmp);

		public static Brush ConvertColor(Color color)
		{
			return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
		}

		public static Brush ConvertColorFromArgb(byte a, byte r, byte g, byte b)
		{
			return new SolidColorBrush(System.Windows.Media.Color.FromArgb(a, r, g, b));
		}

		public static Brush ConvertColorFromRgb(byte r, byte g, byte b)
		{
			return ConvertColorFromArgb(255, r, g, b);
		}

		public static Color ConvertColor(Brush color)
		{
			return BrushColorConverter.ConvertBrush(color);
		}

		public static PointM ConvertPoint(Point point)
		{
			// Convert.ToInt32 rounds half to even, so (2.5, 3.5) becomes (2, 4).
			return new PointM(Convert.ToInt32(point.X), Convert.ToInt32(point.Y));
		}

		public static Point ConvertPoint(PointM point)
		{
			return new Point(point.X, point.Y);
		}

		public static bool AreEqual(Brush color1, Color color2)
		{
			// Compares packed ARGB integers, so a named color and an unnamed color with the same
			// channel values count as equal.
			return BrushColorConverter.ConvertBrush(color1).ToArgb() == color2.ToArgb();
		}

		public static bool AreEqual(Brush color1, Brush color2)
		{
			return BrushColorConverter.ConvertBrush(color1).ToArgb() == BrushColorConverter.ConvertBrush(color2).ToArgb();
		}

		public static Color[] ConvertColorTable(Brush[] colorTable)
		{
			var ret = new Color[colorTable.Length];
			for (var i = 0; i < colorTable.Length; i++)
			{
				ret[i] = ConvertColor(colorTable[i]);
			}
			return ret;
		}

		public static Image ConvertImage(ImageSource image)
		{

			Bitmap bmp = null;
			if (image != null)
			{
				// Only BitmapSource inputs work; any other ImageSource kind makes this cast throw.
				var bitmapSource = (BitmapSource)image;
				bmp = new Bitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				var bitmapData = bmp.LockBits(new RectangleM(PointM.Empty, bmp.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				// Int32Rect.Empty copies the whole source, written row by row with the GDI+ stride
				// into the locked buffer of Height * Stride bytes.
				bitmapSource.CopyPixels(Int32Rect.Empty, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride, bitmapData.Stride);
				bmp.UnlockBits(bitmapData);
			}
			return bmp;
		}

		public static BitmapSource ConvertImage(Bitmap bitmap)
		{
			if (bitmap == null)
				return null;

			// GetHbitmap allocates a GDI object that GDI+ does not free, hence the DeleteObject in
			// finally.
			var hBitmap = bitmap.GetHbitmap();

			BitmapSource bitmapSource;

			try
			{
				bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
					hBitmap, 
					IntPtr.Zero, 
					Int32Rect.Empty, 
					BitmapSizeOptions.FromEmptyOptions());
				// Freezing makes the result read-only and usable from other threads, and it no
				// longer depends on the handle deleted below.
				bitmapSource.Freeze();
			}
			finally
			{
				DeleteObject(hBitmap);
			}

			return bitmapSource;
		}
		
		public static Bitmap ConvertImage(BitmapImage bitmapImage)
		{
			if (bitmapImage == null)
				return null;

			using var outStream = new MemoryStream();
			// The image is encoded as BMP into memory so GDI+ can read it back.
			BitmapEncoder enc = new BmpBitmapEncoder();
			enc.Frames.Add(BitmapFrame.Create(bitmapImage));
			enc.Save(outStream);
			using var bitmap = new Bitmap(outStream);
			// GDI+ needs the source stream alive for the Bitmap's lifetime; copying into a new
			// Bitmap lets both the stream and the temporary be disposed on return.
			return new Bitmap(bitmap);
		}
		#endregion
	}
}
