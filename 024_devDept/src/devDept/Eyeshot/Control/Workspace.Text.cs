/*
 * Draws bitmaps and GPU textures as screen-space quads placed relative to an anchor point, and
 * renders text into GDI+ bitmaps: plain, on a solid or translucent background, with rounded
 * corners, or outlined. Text bitmaps come from CreateTextBitmap or GetTextOutlinedImage, are
 * flipped, uploaded as textures and drawn through DrawTextureAligned, which takes the quad's
 * corner from ComputeAlignedRasterPos. ResolveTextFont splits text into tokens and registers their
 * glyphs in a per-family FontData entry. The rest manages two stacks, OpenBlockStack and the
 * current block references. OpenCurrentBlock and CloseOpenBlock push and pop open blocks, saving
 * and restoring the camera. SetCurrent enters a reference by building a hidden scene block of the
 * surrounding entities, drawn through the inverse of the entered reference's transform; it also
 * resets the cached inverse held in _currentTransformation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Control;

public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
{
	/// <summary>
	/// Copies a bitmap, locked as 32-bit ARGB, into a managed array of Stride*Height bytes, row
	/// padding included. widthInBytes is the meaningful part of each row (4 bytes per pixel, capped
	/// at the stride), so a 10-pixel-wide bitmap yields 40. Callers step rows by stride and read
	/// widthInBytes from each.
	/// </summary>
	private static byte[] CopyBitmapPixels(Bitmap bitmap, out int widthInBytes, out int stride)
	{
		Rectangle rectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
		BitmapData bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		int size = bitmapData.Stride * bitmapData.Height;
		byte[] pixels = new byte[size];
		IntPtr scan = bitmapData.Scan0;
		widthInBytes = Math.Min(bitmapData.Stride, bitmap.Width * 4);
		Marshal.Copy(scan, pixels, 0, size);
		stride = bitmapData.Stride;
		// The bits stay locked until this call, so the bitmap cannot be used by GDI+ again before
		// it runs.
		bitmap.UnlockBits(bitmapData);
		return pixels;
	}

	/// <summary>
	/// Uploads the bitmap as a temporary nearest-filtered texture, premultiplied unless solidBlend
	/// is set, draws it aligned to (x,y), then frees it. The texture lives only for this one draw.
	/// </summary>
	internal void DrawBitmapAligned(int x, int y, Bitmap bitmap, ContentAlignment align, bool solidBlend, bool flipY)
	{
		// The upload always flips rows; the flipY argument only swaps the quad's vertical texture
		// coordinates.
		TextureBase texture = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, mipmaps: false, repeat: true, premultiply: !solidBlend, flipY: true);
		DrawTextureAligned(renderContext, texture, x, y, align, flipY, forceSolidBlend: true, out var _);
		texture.Dispose();
	}

	/// <summary>
	/// Draws a texture the caller already owns and keeps; the computed screen rectangle is
	/// discarded.
	/// </summary>
	protected void DrawTexture(TextureBase texture, int x, int y, ContentAlignment align, bool flipY = false)
	{
		DrawTextureAligned(renderContext, texture, x, y, align, flipY, forceSolidBlend: true, out var dimension);
	}

	/// <summary>
	/// Places a quad whose corner comes from ComputeAlignedRasterPos and samples only the part of
	/// the texture that holds the bitmap. The screen rectangle used is returned in dimension.
	/// </summary>
	internal static void DrawTextureAligned(RenderContextBase renderContext, TextureBase texture, int x, int y, ContentAlignment align, bool flipY, bool forceSolidBlend, out Rectangle dimension)
	{
		float rasterX;
		float rasterY;
		// The quad uses the bitmap's size unless the bitmap is wider than the texture, in which
		// case it uses the texture's size.
		Size size = ((((!(texture.BitmapSize.Width > texture.Size.Width)) ? texture.BitmapSize : texture.Size)));
		ComputeAlignedRasterPos(renderContext, x, y, size.Width, size.Height, align, out rasterX, out rasterY);
		renderContext.SetShader(shaderType.TextureDiffuseQuad);
		if (forceSolidBlend)
		{
			renderContext.SetState(blendStateType.SolidCustom);
		}
		// When the texture is larger than its bitmap, these ratios limit sampling to the bitmap's
		// region. For example, a 100x30 bitmap in a 128x32 texture gives xScale 0.78125 and yScale
		// 0.9375, so the padding is never shown.
		float xScale = (float)texture.BitmapSize.Width / (float)texture.Size.Width;
		float yScale = (float)texture.BitmapSize.Height / (float)texture.Size.Height;
		float bottom = 0f;
		float top = yScale;
		// Swapping the v values of the bottom and top edges mirrors the image vertically without
		// uploading it again.
		if (flipY)
		{
			bottom = yScale;
			top = 0f;
		}
		renderContext.DrawQuadWithTextures(texture, new float[] { 0f, bottom, xScale, bottom, xScale, top, 0f, top }, 255, new RectangleF(rasterX, rasterY, (float)size.Width, (float)size.Height));
		// The origin is truncated to whole pixels.
		dimension = new Rectangle((int)rasterX, (int)rasterY, size.Width, size.Height);
	}

	/// <summary>
	/// Turns an anchor point into the bottom-left corner of a width x height box with y pointing
	/// up, so Top alignments subtract the full height. For example, MiddleCenter with a 101x20 box
	/// at (200,100) gives 200-50=150 and 100-10=90, because integer division drops the half pixel.
	/// An unlisted alignment value leaves the corner at (0,0).
	/// </summary>
	private static void ComputeAlignedRasterPos(RenderContextBase renderContext, float x, float y, int width, int height, ContentAlignment align, out float rasterX, out float rasterY)
	{
		rasterX = 0f;
		rasterY = 0f;
		switch (align)
		{
		case ContentAlignment.BottomLeft:
			rasterX = x;
			rasterY = y;
			break;
		case ContentAlignment.BottomCenter:
			rasterX = x - width / 2;
			rasterY = y;
			break;
		case ContentAlignment.BottomRight:
			rasterX = x - width;
			rasterY = y;
			break;
		case ContentAlignment.MiddleLeft:
			rasterX = x;
			rasterY = y - height / 2;
			break;
		case ContentAlignment.MiddleCenter:
			rasterX = x - width / 2;
			rasterY = y - height / 2;
			break;
		case ContentAlignment.MiddleRight:
			rasterX = x - width;
			rasterY = y - height / 2;
			break;
		case ContentAlignment.TopLeft:
			rasterX = x;
			rasterY = y - height;
			break;
		case ContentAlignment.TopCenter:
			rasterX = x - width / 2;
			rasterY = y - height;
			break;
		case ContentAlignment.TopRight:
			rasterX = x - width;
			rasterY = y - height;
			break;
		}
		renderContext.SetRasterPos(rasterX, rasterY);
	}

	/// <summary>
	/// Public entry point for outlined text when the caller does not need the drawn rectangle.
	/// </summary>
	protected internal void DrawTextOutlined(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign)
	{
		DrawOutlinedTextAligned(x, y, text, textFont, textColor, outlineColor, outlineThickness, textAlign, out var _);
	}

	/// <summary>
	/// Renders the outlined text to a vertically flipped bitmap and draws it aligned. The bitmap is
	/// disposed once DrawTextureAt returns.
	/// </summary>
	internal void DrawOutlinedTextAligned(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign, out Rectangle dimension)
	{
		Bitmap textOutlinedImage = GetTextOutlinedImage(text, textFont, textColor, outlineColor, RotateFlipType.RotateNoneFlipY, outlineThickness);
		DrawTextureAt(textOutlinedImage, x, y, textAlign, out dimension);
		textOutlinedImage.Dispose();
	}

	/// <summary>
	/// Draws an image unfiltered with its bottom-left corner at (x,y). The blend state is pushed
	/// and popped, so the caller's blending is unchanged afterwards, even though DrawTextureAligned
	/// also switches to solid blending.
	/// </summary>
	protected internal void DrawImage(int x, int y, Bitmap image)
	{
		renderContext.PushBlendState();
		renderContext.SetState(blendStateType.SolidCustom);
		TextureBase texture = renderContext.CreateTexture2D(image, textureFilteringFunctionType.Disabled, textureFilteringFunctionType.Disabled, mipmaps: false, repeat: true, premultiply: false, flipY: true);
		DrawTexture(texture, x, y, ContentAlignment.BottomLeft, flipY: true);
		renderContext.PopBlendState();
		texture.Dispose();
	}

	/// <summary>
	/// Measures the text on a Graphics for hwnd and creates an ARGB bitmap of the rounded-up size.
	/// It fills the background in one of three ways, draws the text plainly or with a one-pixel
	/// outline, then applies rotateFlip. The caller owns and must dispose the returned bitmap.
	/// </summary>
	internal static Bitmap CreateTextBitmap(string text, Font font, Color textColor, Color backColor, IntPtr hwnd, RotateFlipType rotateFlip, bool highQuality, bool outlined, Color outlineColor, int cornerRadius)
	{
		using System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(hwnd);
		SizeF sizeF = graphics.MeasureString(text, font);
		// An empty string measures as zero, and a Bitmap cannot have zero width or height, so the
		// bitmap falls back to 1x1.
		if (sizeF.IsEmpty)
		{
			sizeF = new SizeF(1f, 1f);
		}
		Bitmap bitmap = new Bitmap((int)Math.Ceiling(sizeF.Width), (int)Math.Ceiling(sizeF.Height), PixelFormat.Format32bppArgb);
		using (System.Drawing.Graphics bitmapGraphics = System.Drawing.Graphics.FromImage(bitmap))
		{
			using SolidBrush brush = new SolidBrush(textColor);
			// For a partly transparent background without rounded corners, the exact ARGB value,
			// alpha included, is written straight into every pixel.
			if (backColor.A > 0 && backColor.A < byte.MaxValue && cornerRadius == 0)
			{
				Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
				IntPtr scan = bitmapData.Scan0;
				// At 32 bits per pixel each row is exactly Width ints, so Width*Height ints cover
				// the whole locked buffer.
				int pixelCount = bitmap.Width * bitmap.Height;
				int[] pixels = new int[pixelCount];
				Marshal.Copy(scan, pixels, 0, pixelCount);
				int argb = backColor.ToArgb();
				for (int i = 0; i < pixels.Length; i++)
				{
					pixels[i] = argb;
				}
				Marshal.Copy(pixels, 0, scan, pixelCount);
				bitmap.UnlockBits(bitmapData);
			}
			else if (cornerRadius > 0)
			{
				// Rounded corners are cut out after the fill. ClearBitmapCorners is called only
				// when the bitmap is wider than one pixel.
				bitmapGraphics.Clear(backColor);
				if (bitmap.Width > 1)
				{
					ClearBitmapCorners(bitmap, backColor, cornerRadius);
				}
			}
			else
			{
				bitmapGraphics.Clear(backColor);
			}
			// High quality turns on anti-aliased, grid-fitted text. Otherwise the fastest settings
			// and the system text hint are used.
			if (highQuality)
			{
				bitmapGraphics.SmoothingMode = SmoothingMode.HighQuality;
				bitmapGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
				bitmapGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			}
			else
			{
				bitmapGraphics.SmoothingMode = SmoothingMode.HighSpeed;
				bitmapGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
				bitmapGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			}
			if (outlined)
			{
				// The outline thickness is fixed at one pixel here.
				DrawOutlinedString(text, font, textColor, outlineColor, 1f, bitmapGraphics, 0f, 0f);
			}
			else
			{
				bitmapGraphics.DrawString(text, font, brush, 0f, 0f);
			}
		}
		// The flip or rotation comes after drawing, so the text is always laid out upright first.
		bitmap.RotateFlip(rotateFlip);
		return bitmap;
	}

	/// <summary>
	/// Approximates rounded corners by clearing fixed pixel patterns in all four corners. Radius 1
	/// or more clears the corner pixel, above 1 adds a three-pixel step, and above 2 clears an arc
	/// reaching five pixels from each edge. Radii 2 and 3 then repaint some edge pixels at half
	/// alpha for smoothing; radius 4 and up gets the radius-3 shape without those pixels.
	/// </summary>
	private static void ClearBitmapCorners(Bitmap bitmap, Color color, int radius)
	{
		bitmap.SetPixel(0, 0, Color.Transparent);
		bitmap.SetPixel(bitmap.Width - 1, 0, Color.Transparent);
		bitmap.SetPixel(0, bitmap.Height - 1, Color.Transparent);
		bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1, Color.Transparent);
		if (radius > 1)
		{
			bitmap.SetPixel(0, 0, Color.Transparent);
			bitmap.SetPixel(1, 0, Color.Transparent);
			bitmap.SetPixel(0, 1, Color.Transparent);
			bitmap.SetPixel(1, 1, Color.Transparent);
			bitmap.SetPixel(2, 0, Color.Transparent);
			bitmap.SetPixel(0, 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, 0, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 3, 0, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, 2, Color.Transparent);
			bitmap.SetPixel(1, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(0, bitmap.Height - 2, Color.Transparent);
			bitmap.SetPixel(1, bitmap.Height - 2, Color.Transparent);
			bitmap.SetPixel(0, bitmap.Height - 3, Color.Transparent);
			bitmap.SetPixel(2, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 3, Color.Transparent);
		}
		if (radius > 2)
		{
			bitmap.SetPixel(3, 0, Color.Transparent);
			bitmap.SetPixel(4, 0, Color.Transparent);
			bitmap.SetPixel(5, 0, Color.Transparent);
			bitmap.SetPixel(0, 3, Color.Transparent);
			bitmap.SetPixel(0, 4, Color.Transparent);
			bitmap.SetPixel(0, 5, Color.Transparent);
			bitmap.SetPixel(2, 1, Color.Transparent);
			bitmap.SetPixel(3, 1, Color.Transparent);
			bitmap.SetPixel(4, 1, Color.Transparent);
			bitmap.SetPixel(1, 2, Color.Transparent);
			bitmap.SetPixel(1, 3, Color.Transparent);
			bitmap.SetPixel(1, 4, Color.Transparent);
			bitmap.SetPixel(2, 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 4, 0, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 5, 0, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 6, 0, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, 3, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, 4, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, 5, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 3, 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 4, 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 5, 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, 3, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, 4, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 3, 2, Color.Transparent);
			bitmap.SetPixel(3, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(4, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(5, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(0, bitmap.Height - 1 - 3, Color.Transparent);
			bitmap.SetPixel(0, bitmap.Height - 1 - 4, Color.Transparent);
			bitmap.SetPixel(0, bitmap.Height - 1 - 5, Color.Transparent);
			bitmap.SetPixel(2, bitmap.Height - 1 - 1, Color.Transparent);
			bitmap.SetPixel(3, bitmap.Height - 1 - 1, Color.Transparent);
			bitmap.SetPixel(4, bitmap.Height - 1 - 1, Color.Transparent);
			bitmap.SetPixel(1, bitmap.Height - 1 - 2, Color.Transparent);
			bitmap.SetPixel(1, bitmap.Height - 1 - 3, Color.Transparent);
			bitmap.SetPixel(1, bitmap.Height - 1 - 4, Color.Transparent);
			bitmap.SetPixel(2, bitmap.Height - 1 - 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 4, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 6, bitmap.Height - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1 - 3, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1 - 4, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1 - 5, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1 - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 4, bitmap.Height - 1 - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 1 - 1, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1 - 2, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1 - 3, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1 - 4, Color.Transparent);
			bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1 - 2, Color.Transparent);
		}
		// Keeps the background's RGB with alpha 127, about half coverage.
		Color halfColor = Color.FromArgb(127, color);
		// For radius 2, the diagonal pixel (1,1) cleared above is repainted half-transparent,
		// softening the step.
		if (radius == 2)
		{
			bitmap.SetPixel(1, 1, halfColor);
			bitmap.SetPixel(bitmap.Width - 2, 1, halfColor);
			bitmap.SetPixel(1, bitmap.Height - 2, halfColor);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 2, halfColor);
		}
		else if (radius == 3)
		{
			bitmap.SetPixel(2, 2, halfColor);
			bitmap.SetPixel(1, 4, halfColor);
			bitmap.SetPixel(4, 1, halfColor);
			bitmap.SetPixel(bitmap.Width - 3, 2, halfColor);
			bitmap.SetPixel(bitmap.Width - 2, 4, halfColor);
			bitmap.SetPixel(bitmap.Width - 5, 1, halfColor);
			bitmap.SetPixel(2, bitmap.Height - 3, halfColor);
			bitmap.SetPixel(1, bitmap.Height - 5, halfColor);
			bitmap.SetPixel(4, bitmap.Height - 2, halfColor);
			bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 3, halfColor);
			bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 5, halfColor);
			bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 2, halfColor);
		}
	}

	/// <summary>
	/// Measures on a screen Graphics and pads the bitmap by thickness in each dimension. For
	/// example, a 40.2x15.0 measurement with thickness 2 gives a 43x17 bitmap. The bitmap starts
	/// transparent and always uses high-quality text settings.
	/// </summary>
	protected internal static Bitmap GetTextOutlinedImage(string text, Font font, Color color, Color outlineColor, RotateFlipType rotateFlip, float thickness)
	{
		Bitmap bitmap = null;
		using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
		{
			SizeF sizeF = graphics.MeasureString(text, font);
			if (sizeF.IsEmpty)
			{
				sizeF = new SizeF(1f, 1f);
			}
			bitmap = new Bitmap((int)Math.Ceiling(sizeF.Width + thickness), (int)Math.Ceiling(sizeF.Height + thickness));
			using System.Drawing.Graphics bitmapGraphics = System.Drawing.Graphics.FromImage(bitmap);
			bitmapGraphics.SmoothingMode = SmoothingMode.HighQuality;
			bitmapGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
			bitmapGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			DrawOutlinedString(text, font, color, outlineColor, thickness, bitmapGraphics, 0f, 0f);
		}
		bitmap.RotateFlip(rotateFlip);
		return bitmap;
	}

	/// <summary>
	/// Stamps the text nine times with the outline brush, on a 3x3 grid at offsets 0, thickness and
	/// 2*thickness, then draws the real text at the centre offset. This leaves an outline of
	/// thickness on every side; with thickness 1.5 the outline copies sit at 0, 1.5 and 3, and the
	/// text at 1.5.
	/// </summary>
	internal static void DrawOutlinedString(string text, Font font, Color textColor, Color outlineColor, float thickness, System.Drawing.Graphics graphics, float x, float y)
	{
		using SolidBrush outlineBrush = new SolidBrush(outlineColor);
		using SolidBrush textBrush = new SolidBrush(textColor);
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				graphics.DrawString(text, font, outlineBrush, x + (float)i * thickness, y + (float)j * thickness);
			}
		}
		graphics.DrawString(text, font, textBrush, x + thickness, y + thickness);
	}

	internal static void AddFontGlyphs(string token, RenderContextBase renderContext, string fontFamilyName, fontStyle style, FontData fontData)
	{
		fontData.Add(token, renderContext, fontFamilyName, style);
	}

	internal static void AddShxGlyphs(string token, string fontFamilyName, FontData fontData, TextStyle textStyle)
	{
		fontData.AddSHX(token, fontFamilyName, textStyle);
	}

	internal void ApplyFontSize(Font font, double size)
	{
	}

	/// <summary>
	/// Splits the text into tokens and makes sure each one has glyph data in the FontData for the
	/// style's family. SHX styles go through AddSHX and others through Add. Null or empty text
	/// yields no tokens and changes nothing.
	/// </summary>
	internal static void ResolveTextFont(string text, RenderContextBase renderContext, TextStyle textStyle, FontDataDictionary fontDefs, bool formatted, out string[] tokens)
	{
		if (string.IsNullOrEmpty(text))
		{
			tokens = Array.Empty<string>();
			return;
		}
		// SHX-ness is read before a missing family name is filled in.
		bool isShx = textStyle.IsSHX();
		if (string.IsNullOrEmpty(textStyle.FontFamilyName))
		{
			// An empty family name is written back into the shared TextStyle as the system default
			// family.
			textStyle.FontFamilyName = SystemFonts.DefaultFont.FontFamily.Name;
		}
		string fontFamilyName = textStyle.FontFamilyName;
		// Entries are keyed by family name alone, so glyphs accumulate across calls and every
		// style of one family shares one FontData. TryAdd keeps an existing entry.
		fontDefs.TryAdd(fontFamilyName, new FontData());
		FontData fontData = fontDefs[fontFamilyName];
		tokens = devDept.Eyeshot.Entities.Text.GetTokens(text, formatted);
		if (isShx)
		{
			for (int i = 0; i < tokens.Length; i++)
			{
				AddShxGlyphs(tokens[i], fontFamilyName, fontData, textStyle);
			}
			return;
		}
		for (int j = 0; j < tokens.Length; j++)
		{
			AddFontGlyphs(tokens[j], renderContext, fontFamilyName, textStyle.Style, fontData);
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int AllocatedCharDefs
	{
		get
		{
			// Counts the entries in the document's font definitions.
			return Document.fontDefs.Count;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool IsOpenRootLevel
	{
		get
		{
			// True only with exactly one open block; an empty stack also gives false.
			return OpenBlockStack.Count == 1;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public BlockReference CurrentBlockReference
	{
		get
		{
			// Returns null when no block is open, no reference has been entered, or block editing
			// is on.
			if (OpenBlockStack.Count > 0 && GetCurrentBlockReferences().Count > 0 && !IsBlockEditing)
			{
				return GetCurrentBlockReferences().Peek().BlockReference;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Block CurrentBlock
	{
		get
		{
			// Without an entered reference, the current block is the open block itself; otherwise
			// it is looked up by the entered reference's block name.
			if (CurrentBlockReference == null)
			{
				return OpenBlock;
			}
			return Blocks[CurrentBlockReference.BlockName];
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Block OpenBlock
	{
		get
		{
			if (OpenBlockStack.Count > 0)
			{
				return OpenBlockStack.Peek().Block;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Transformation CurrentTransformation
	{
		get
		{
			// Null at the root level, since no reference is entered there.
			return CurrentBlockReference?.AccumulatedParentsTransform;
		}
	}

	/// <summary>
	/// Inverse of <see cref="CurrentTransformation"/>, built on first use; cleared whenever the block stack changes.
	/// </summary>
	private Transformation _currentTransformation;

	internal Transformation GetInverseCurrentTransformation()
	{
		if (CurrentTransformation != null)
		{
			// Cloning before inverting leaves the reference's own transform untouched.
			if (_currentTransformation == null)
			{
				_currentTransformation = (Transformation)CurrentTransformation.Clone();
				_currentTransformation.Invert();
			}
			return _currentTransformation;
		}
		return null;
	}

	/// <summary>
	/// Does nothing when no reference is entered. The view is saved into the current top entry
	/// before the new block is pushed, so CloseOpenBlock can restore it.
	/// </summary>
	public void OpenCurrentBlock(bool updateBoundingBox = true)
	{
		if (CurrentBlockReference != null)
		{
			SaveView(out OpenBlockStack.Peek().Camera);
			OpenBlockStack.Push(new OpenBlockData(Blocks[CurrentBlockReference.BlockName]));
			CancelAndSyncCameras();
			if (updateBoundingBox)
			{
				UpdateBoundingBox();
			}
		}
	}

	public void CloseOpenBlock(bool updateBoundingBox = true)
	{
		if (IsOpenRootLevel)
		{
			return;
		}
		// References entered inside the open block are exited before it is popped and disposed;
		// the view saved when it was opened is then restored.
		ExitAllBlockReferences(false);
		OpenBlockStack.Pop().Dispose();
		RestoreView(OpenBlockStack.Peek().Camera);
		CancelAndSyncCameras();
		if (updateBoundingBox)
		{
			UpdateBoundingBox();
		}
	}

	/// <summary>
	/// Closes everything down to the root without removing the root entry, then, in a Design, also
	/// exits any active sketch.
	/// </summary>
	public void ResetOpenBlocks(bool updateBoundingBox = true)
	{
		CloseToRootLevel(updateBoundingBox, false);
		if (this is Design design && design.CurrentSketch != null)
		{
			design.SketchManager.Exit(false);
		}
	}

	/// <summary>
	/// Pops levels until one remains, restoring each saved view in turn so the final view is the
	/// root's. It then exits references at the root and, only when closeRoot is set, pops the root
	/// as well, leaving the stack empty.
	/// </summary>
	private void CloseToRootLevel(bool updateBoundingBox, bool closeRoot)
	{
		while (OpenBlockStack.Count > 1)
		{
			ExitAllBlockReferences(false);
			OpenBlockStack.Pop().Dispose();
			RestoreView(OpenBlockStack.Peek().Camera);
		}
		if (OpenBlockStack.Count == 1)
		{
			ExitAllBlockReferences(false);
			if (closeRoot)
			{
				OpenBlockStack.Pop().Dispose();
			}
		}
		if (updateBoundingBox)
		{
			UpdateBoundingBox();
		}
	}

	/// <summary>
	/// Null or empty parents exit to the root. A Stack enumerates from the top, so Reverse puts the
	/// outermost reference first: pushing A then B enters A and then B inside it. The bounding box
	/// is updated once at the end.
	/// </summary>
	public void SetCurrentStack(Stack<BlockReference> parents, bool updateBoundingBox = true)
	{
		if (parents == null || parents.Count == 0)
		{
			SetCurrent(null, updateBoundingBox);
			return;
		}
		BlockReference[] references = parents.Reverse().ToArray();
		ExitAllBlockReferences(false);
		foreach (BlockReference reference in references)
		{
			SetCurrent(reference, false);
		}
		if (updateBoundingBox)
		{
			UpdateBoundingBox();
		}
	}

	/// <summary>
	/// Enumerates innermost first and multiplies each transform on the left. For B pushed on A, the
	/// result goes I, then B, then A*B, so points pass through the innermost transform first.
	/// </summary>
	public Transformation GetStackTransformation(Stack<BlockReference> parents)
	{
		Transformation transformation = new Identity();
		foreach (BlockReference parent in parents)
		{
			transformation = parent.GetFullTransformation(Blocks, null) * transformation;
		}
		return transformation;
	}

	/// <summary>
	/// Enters a reference in the current entities; null exits them all. It throws when SceneNames
	/// or BlockStacks is set, or when given a ParentBlockReference.
	/// </summary>
	public void SetCurrent(BlockReference blockReference, bool updateBoundingBox = true)
	{
		if (blockReference == null)
		{
			ExitAllBlockReferences(updateBoundingBox);
			return;
		}
		if (SceneNames != null)
		{
			throw new EyeshotException(StringTable.lha(873633004));
		}
		if (BlockStacks != null)
		{
			throw new EyeshotException(StringTable.lha(873633045));
		}
		if (blockReference is ParentBlockReference)
		{
			throw new EyeshotException(StringTable.lha(873633094) + blockReference.BlockName + StringTable.lha(873633173));
		}
		bool isRoot = GetCurrentBlockReferences().Count == 0;
		string blockName;
		int counter = 0;
		BlockKeyedCollection allBlocks = GetAllBlocks();
		// Appends 0, 1, 2 and so on to a fixed prefix until the name collides with no existing
		// block.
		do
		{
			blockName = StringTable.lha(873633165) + (counter++).ToString();
		}
		while (allBlocks.Contains(blockName));
		Block sceneBlock = new Block(blockName);
		// The scene block holds the same entity objects as Entities. The entered reference is
		// therefore removed without disposing it, since it is still live in the model.
		sceneBlock.Entities.AddRange(Entities);
		int index = IndexOfEntity(sceneBlock.Entities, blockReference);
		// The reference must be among the current entities.
		if (index < 0)
		{
			throw new EyeshotException(StringTable.lha(873633250));
		}
		// Receives the enclosing entered reference, or null at the root level.
		blockReference.PropagateParentAttributes(isRoot ? null : GetCurrentBlockReferences().Peek().BlockReference, this);
		blockReference.Selected = false;
		sceneBlock.Entities.RemoveAtNoDispose(index);
		if (!isRoot)
		{
			// When nesting, the previous level's scene reference is added so every outer level
			// stays visible.
			sceneBlock.Entities.Add(GetCurrentBlockReferences().Peek().ParentSceneBlockReference);
		}
		GetBlockCollection().Add(sceneBlock);
		ParentBlockReference parentReference = new ParentBlockReference(0d, 0d, 0d, blockName, 0d);
		Layers.CheckAndFixDefaultLayerName(parentReference);
		if (!isRoot)
		{
			CopyAttributesToParent(GetCurrentBlockReferences().Peek(), parentReference);
		}
		// Must be pushed before the transform below is computed, because CurrentBlockReference
		// reads the top of this stack. The cached inverse is then stale and is cleared.
		GetCurrentBlockReferences().Push(new CurrentBlockRefData(index, blockReference, parentReference));
		_currentTransformation = null;
		// The scene is drawn through the inverse of the entered reference's full transform,
		// placing the surroundings in its local frame. Cloning first keeps the reference's own
		// transform unchanged.
		parentReference.Transformation = (Transformation)CurrentBlockReference.GetFullTransformation(Blocks, null).Clone();
		parentReference.Transformation.Invert();
		parentReference.RegenMode = default(regenType);
		UpdateVisibleSelection();
		CancelAndSyncCameras();
		parentReference.UpdateBoundingBoxQuick(new TraversalParams(this, GetAllBlocks(), null));
		if (updateBoundingBox)
		{
			UpdateBoundingBox();
		}
	}
}
