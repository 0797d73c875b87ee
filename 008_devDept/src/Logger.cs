/*
 * Moves vector graphics between WPF, GDI+ and the Windows clipboard. XAML is loaded into an
 * object, and `ToDrawing` turns it into a WPF `Drawing`, either directly or by laying out a
 * `FrameworkElement` and walking its visual tree. `NormalizeGeometries` then rewrites geometries
 * that cannot be serialized, and `RenderDrawing` paints the result onto a GDI+ `Graphics`. That
 * `Graphics` is typically one from `CreateMetafileGraphics`, which records into an EMF file or
 * stream. Separate clipboard helpers put an enhanced metafile on the clipboard, read one back, or
 * rasterize it to a bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Markup;
using  System.Windows.Media;
using System.Windows.Media.Converters;

internal sealed class DrawingHelper
{
	[DllImport("user32.dll", EntryPoint = "OpenClipboard")]
	private static extern bool OpenClipboard(IntPtr hWndNewOwner);

	[DllImport("user32.dll", EntryPoint = "EmptyClipboard")]
	private static extern bool EmptyClipboard();

	[DllImport("user32.dll", EntryPoint = "SetClipboardData")]
	private static extern IntPtr SetClipboardData(uint wFormat, IntPtr hMem);

	[DllImport("user32.dll", EntryPoint = "CloseClipboard")]
	private static extern bool CloseClipboard();

	[DllImport("gdi32.dll", EntryPoint = "CopyEnhMetaFile")]
	private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

	[DllImport("gdi32.dll", EntryPoint = "DeleteEnhMetaFile")]
	private static extern bool DeleteEnhMetaFile(IntPtr hemf);

	[DllImport("user32.dll", EntryPoint = "GetClipboardData", ExactSpelling = true, CharSet = CharSet.Auto)]
	private static extern IntPtr GetClipboardData(uint uFormat);

	[DllImport("user32.dll", EntryPoint = "IsClipboardFormatAvailable", ExactSpelling = true, CharSet = CharSet.Auto)]
	private static extern bool IsClipboardFormatAvailable(uint format);

	/// <summary>
	/// Puts a copy of the metafile on the clipboard as format 14 (CF_ENHMETAFILE). Once the copy is
	/// handed to SetClipboardData, the clipboard owns it. The handle taken from `mf` is deleted
	/// here, so `mf` should not be drawn afterwards. Returns true only if the clipboard accepted
	/// the copy.
	/// </summary>
	public static bool CopyToClipboard(IntPtr hWnd, Metafile mf)
	{
		bool success = false;
		IntPtr hEmf = mf.GetHenhmetafile();
		if (!hEmf.Equals(new IntPtr(0)))
		{
			IntPtr hEmfClipboard = CopyEnhMetaFile(hEmf, new IntPtr(0));
			if (!hEmfClipboard.Equals(new IntPtr(0)))
			{
				if (OpenClipboard(hWnd))
				{
					if (EmptyClipboard())
					{
						IntPtr result = SetClipboardData(14u, hEmfClipboard);
						success = result.Equals(hEmfClipboard);
					}
					CloseClipboard();
				}
			}
			// Runs whether or not the clipboard steps succeeded, so the handle from
			// GetHenhmetafile is always released.
			DeleteEnhMetaFile(hEmf);
		}
		return success;
	}

	/// <summary>
	/// Returns null when the clipboard cannot be opened or holds no enhanced metafile.
	/// </summary>
	public static Metafile GetMetafileFromClipboard()
	{
		Metafile metaFile = null;
		if (OpenClipboard(IntPtr.Zero))
		{
			if (IsClipboardFormatAvailable(14u))
			{
				IntPtr hEmf = GetClipboardData(14u);
				if (!hEmf.Equals(IntPtr.Zero))
				{
					// The clipboard keeps ownership of `hEmf`, so a private copy is wrapped
					// instead, and `true` lets the Metafile delete that copy when disposed.
					metaFile = new Metafile(CopyEnhMetaFile(hEmf, IntPtr.Zero), true);
				}
			}
			CloseClipboard();
		}
		return metaFile;
	}

	/// <summary>
	/// Rasterizes the clipboard's enhanced metafile into a bitmap the size of the metafile, or
	/// returns null if there is none.
	/// </summary>
	public static Bitmap ConvertMetafileToBitmap()
	{
		Metafile mf = GetMetafileFromClipboard();
		if (mf == null)
		{
			return null;
		}
		Bitmap bmp = new Bitmap(mf.Width, mf.Height);
		Graphics gr = Graphics.FromImage(bmp);
		try
		{
			GraphicsUnit pixel = GraphicsUnit.Pixel;
			RectangleF bounds = mf.GetBounds(ref pixel);
			// The three points are the upper-left, upper-right and lower-left corners of the
			// target. The source bounds are therefore drawn unrotated at their own pixel size,
			// starting at the origin.
			PointF[] destPoints = new PointF[3]
			{
				new PointF(0f, 0f),
				new PointF(bounds.Width, 0f),
				new PointF(0f, bounds.Height)
			};
			gr.DrawImage(mf, destPoints, bounds, GraphicsUnit.Pixel);
		}
		finally
		{
            gr?.Dispose();
        }
		return bmp;
	}

	/// <summary>
	/// The base URI is the file's absolute path, so relative references inside the XAML resolve
	/// against the file's folder.
	/// </summary>
	internal static object LoadXamlFile(string filePath)
	{
		using (Stream stream = File.OpenRead(filePath))
		{
			ParserContext val = new ParserContext();
			val.BaseUri = new Uri(Path.GetFullPath(filePath), UriKind.Absolute);
			return XamlReader.Load(stream, val);
		}
	}

	/// <summary>
	/// Disposes the caller's stream after parsing, even if Load throws.
	/// </summary>
	internal static object LoadXamlStream(Stream stream)
	{
		using (stream)
		{
			return XamlReader.Load(stream);
		}
	}

	/// <summary>
	/// An unset Width or Height is NaN, which fails the `&gt; 0.0` test, so the element is measured
	/// with unbounded space. For example, Width 200 and Height 100 measure at 200x100, but Width
	/// 200 with no Height measures unbounded. The element is then arranged at the origin at its
	/// desired size.
	/// </summary>
	internal static void MeasureAndArrange(FrameworkElement element)
	{
		System.Windows.Size size = new System.Windows.Size(double.MaxValue, double.MaxValue);
		if (element.Width > 0.0 && element.Height > 0.0)
		{
			size = new System.Windows.Size(element.Width, element.Height);
		}
		element.Measure(size);
		element.Arrange(new System.Windows.Rect(default(System.Windows.Point), element.DesiredSize));
		element.UpdateLayout();
	}

	/// <summary>
	/// Returns null when the object is neither a drawing source that ExtractDrawing recognizes nor
	/// a FrameworkElement.
	/// </summary>
	internal static Drawing ToDrawing(object visual)
	{
		Drawing drawing = ExtractDrawing(visual);
		if (drawing != null)
		{
			return drawing;
		}
		if (visual is FrameworkElement frameworkElement)
		{
			// Layout must run first; otherwise the visual tree has no sizes or offsets to capture.
			MeasureAndArrange(frameworkElement);
			drawing = ConvertVisualToDrawing(frameworkElement);
		}
		return drawing;
	}

	internal static void NormalizeGeometries(Drawing drawing)
	{
		ReplaceStreamGeometries(drawing, new GeometryValueSerializer());
	}

	/// <summary>
	/// Renders at scale 1.0 after turning on antialiasing and bicubic interpolation.
	/// </summary>
	internal static void RenderDrawing(Drawing drawing, Graphics graphics)
	{
		ConfigureHighQualityGraphics(graphics);
        DrawingGdiExtensions.RenderDrawing(drawing, graphics, 1.0);
	}

	/// <summary>
	/// Deletes any existing file at `filePath` and returns a Graphics that records into a new
	/// metafile there. A zero width or height becomes a 1x1 frame. A 1x1 bitmap supplies the
	/// reference device context. EmfPlusDual writes both EMF+ and plain GDI records.
	/// </summary>
	internal static Graphics CreateMetafileGraphics(string filePath, System.Windows.Rect bounds)
	{
		if (bounds.Width == 0.0 || bounds.Height == 0.0)
		{
			bounds = new System.Windows.Rect(0.0, 0.0, 1.0, 1.0);
		}
		if (File.Exists(filePath))
		{
			File.Delete(filePath);
		}
		using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1)))
		{
			IntPtr hdc = graphics.GetHdc();
			RectangleF frameRect = PointConverter.ToRectangleF(bounds);
			FileStream fileStream = File.Create(filePath);
			Metafile metafile = new Metafile(fileStream, hdc, frameRect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
			return Graphics.FromImage(metafile);
		}
	}

	/// <summary>
	/// Same as the file overload but records into the caller's stream. This overload does not
	/// delete or create anything.
	/// </summary>
	internal static Graphics CreateMetafileGraphics(Stream stream, System.Windows.Rect bounds)
	{
		if (bounds.Width == 0.0 || bounds.Height == 0.0)
		{
			bounds = new System.Windows.Rect(0.0, 0.0, 1.0, 1.0);
		}
		using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1)))
		{
			IntPtr hdc = graphics.GetHdc();
			RectangleF frameRect = PointConverter.ToRectangleF(bounds);
			Metafile metafile = new Metafile(stream, hdc, frameRect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
			return Graphics.FromImage(metafile);
		}
	}

	internal static void ConfigureHighQualityGraphics(Graphics graphics)
	{
		graphics.SmoothingMode = SmoothingMode.AntiAlias;
		graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
	}

	/// <summary>
	/// Walks DrawingGroups recursively and replaces each StreamGeometry that the serializer cannot
	/// turn into a string with an equivalent PathGeometry. Other drawing types are left untouched.
	/// </summary>
	private static void ReplaceStreamGeometries(Drawing drawing, GeometryValueSerializer serializer)
	{
		if (drawing is DrawingGroup drawingGroup)
		{
			for (int i = 0; i < drawingGroup.Children.Count; i++)
			{
				ReplaceStreamGeometries(drawingGroup.Children[i], serializer);
			}
			return;
		}
		if (drawing is GeometryDrawing geometryDrawing)
		{
			StreamGeometry streamGeometry = geometryDrawing.Geometry as StreamGeometry;
			if (streamGeometry != null && !serializer.CanConvertToString(streamGeometry, null))
			{
				geometryDrawing.Geometry = PathGeometry.CreateFromGeometry(streamGeometry);
			}
		}
	}

	/// <summary>
	/// Unwraps a Drawing held directly or by a DrawingBrush, DrawingImage or DrawingVisual. In a
	/// ResourceDictionary, including nested ones, exactly one drawing must be found; a second one
	/// throws.
	/// </summary>
	private static Drawing ExtractDrawing(object visual)
	{
		Drawing result = visual as Drawing;
		if (result != null)
		{
			return result;
		}
		if (visual is DrawingBrush drawingBrush)
		{
			return drawingBrush.Drawing;
		}
		if (visual is DrawingImage drawingImage)
		{
			return drawingImage.Drawing;
		}
		if (visual is DrawingVisual drawingVisual)
		{
			return drawingVisual.Drawing;
		}
		if (visual is ResourceDictionary { Values: var values })
		{
			foreach (object value in values)
			{
				Drawing drawing2 = ExtractDrawing(value);
				if (drawing2 != null)
				{
					if (result != null)
					{
						throw new ArgumentException("Multiple drawings found in input file.", "visual");
					}
					result = drawing2;
				}
			}
			if (result != null)
			{
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Copies one visual's own drawing and its effects, clip, opacity, mask, guidelines and
	/// transform into a DrawingGroup, then recurses into its children.
	/// </summary>
	private static DrawingGroup ConvertVisualToDrawing(System.Windows.Media.Visual visual)
	{
		DrawingGroup drawing = VisualTreeHelper.GetDrawing(visual);
		System.Windows.Media.Effects.BitmapEffect bitmapEffect = VisualTreeHelper.GetBitmapEffect(visual);
		System.Windows.Media.Effects.BitmapEffectInput bitmapEffectInput = VisualTreeHelper.GetBitmapEffectInput(visual);
		Geometry clip = VisualTreeHelper.GetClip(visual);
		double opacity = VisualTreeHelper.GetOpacity(visual);
		System.Windows.Media.Brush opacityMask = VisualTreeHelper.GetOpacityMask(visual);
		GuidelineSet guidelineSet = GetGuidelineSet(visual);
		Transform transform = GetTransform(visual);
		DrawingGroup result = null;
		// With nothing to apply, the visual's own group (or an empty one) is reused and children
		// are added straight into it. Opacity counts as 1 within 2E-05, so 0.99999 qualifies.
		if (bitmapEffect == null && clip == null && opacityMask == null && guidelineSet == null && transform == null && IsNearZero(opacity - 1.0))
		{
			result = drawing ?? new DrawingGroup();
		}
		else
		{
			result = new DrawingGroup();
			if (bitmapEffect != null)
			{
				result.BitmapEffect = bitmapEffect;
			}
			if (bitmapEffectInput != null)
			{
				result.BitmapEffectInput = bitmapEffectInput;
			}
			if (clip != null)
			{
				result.ClipGeometry = clip;
			}
			if (!IsNearZero(opacity - 1.0))
			{
				result.Opacity = opacity;
			}
			if (opacityMask != null)
			{
				result.OpacityMask = opacityMask;
			}
			if (guidelineSet != null)
			{
				result.GuidelineSet = guidelineSet;
			}
			if (transform != null)
			{
				result.Transform = transform;
			}
			// The visual's own content is added before its children, so it is painted beneath
			// them.
			if (drawing != null)
			{
				result.Children.Add(drawing);
			}
		}
		int childrenCount = VisualTreeHelper.GetChildrenCount(visual);
		for (int i = 0; i < childrenCount; i++)
		{
			// Children are appended in index order, which keeps the visual tree's z-order.
			result.Children.Add(ConvertVisualToDrawing(GetVisualChild(visual, i)));
		}
		return result;
	}

	/// <summary>
	/// Returns null when the visual has neither X nor Y snapping guidelines.
	/// </summary>
	private static GuidelineSet GetGuidelineSet(System.Windows.Media.Visual visual)
	{
		DoubleCollection xSnappingGuidelines = VisualTreeHelper.GetXSnappingGuidelines(visual);
		DoubleCollection ySnappingGuidelines = VisualTreeHelper.GetYSnappingGuidelines(visual);
		if (xSnappingGuidelines == null && ySnappingGuidelines == null)
		{
			return null;
		}
		GuidelineSet result = new GuidelineSet();
		if (xSnappingGuidelines != null)
		{
			result.GuidelinesX = xSnappingGuidelines;
		}
		if (ySnappingGuidelines != null)
		{
			result.GuidelinesY = ySnappingGuidelines;
		}
		return result;
	}

	/// <summary>
	/// Folds the visual's offset into its transform. The result is null when both are trivial and a
	/// plain translation when the transform is identity. Otherwise the offset is applied after the
	/// transform: a scale of 2 with offset (10,5) maps (1,1) to (12,7).
	/// </summary>
	private static Transform GetTransform(System.Windows.Media.Visual visual)
	{
		Transform transform = VisualTreeHelper.GetTransform(visual);
		Vector offset = VisualTreeHelper.GetOffset(visual);
		if (IsNearZero(offset.X) && IsNearZero(offset.Y))
		{
			if (!IsIdentity(transform))
			{
				return transform;
			}
			return null;
		}
		if (IsIdentity(transform))
		{
			return new TranslateTransform(offset.X, offset.Y);
		}
		System.Windows.Media.Matrix matrix = transform.Value;
		matrix.Translate(offset.X, offset.Y);
		return new MatrixTransform(matrix);
	}

	/// <summary>
	/// A null transform counts as identity.
	/// </summary>
	private static bool IsIdentity(Transform transform)
	{
		if (transform != null)
		{
			return transform.Value.IsIdentity;
		}
		return true;
	}

	/// <summary>
	/// Throws NotImplementedException if the child is not a Visual.
	/// </summary>
	private static System.Windows.Media.Visual GetVisualChild(System.Windows.Media.Visual visual, int i)
	{
		if (VisualTreeHelper.GetChild(visual, i) is not System.Windows.Media.Visual result)
		{
            throw new NotImplementedException("VisualTreeHelper.GetChild(visual, i) is not Visual");
        }
		return result;
	}

	internal static bool IsNearZero(double d)
	{
		return System.Math.Abs(d) < 2E-05;
	}

	internal static void WriteTrace(string msg, params object[] args)
	{
	}

	/// <summary>
	/// Copies from the current position of `src` in 8192-byte chunks until Read returns 0. Neither
	/// stream is rewound or flushed.
	/// </summary>
	internal static void CopyStream(Stream src, Stream dst)
	{
		byte[] buffer = new byte[8192];
		int num;
		while ((num = src.Read(buffer, 0, buffer.Length)) > 0)
		{
			dst.Write(buffer, 0, num);
		}
	}
}
