/*
 * Paints a bitmap skin as a resizable frame: the four corner regions are copied at a fixed size,
 * and the edges and center are stretched to fill the client area. The skin falls back to a shared
 * default image when none is set, and the designer serializes it only when a different bitmap is
 * assigned.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

[Serializable]
internal sealed class SkinnedPanel : CustomPanel
{
	/// <summary>
	/// Loaded once in a static field and shared by every instance that has no skin of its own.
	/// </summary>
	private static readonly Bitmap _defaultSkin = ImageResources.LoadImage13() as Bitmap;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Bitmap _skin;

	public SkinnedPanel()
	{
		// ResizeRedraw makes the whole panel repaint on resize, which the stretched pieces need
		// because their sizes depend on the client size.
		this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Category("Appearance")]
	public Bitmap Skin
	{
		get
		{
			return _skin ?? _defaultSkin;
		}
		set
		{
			// Compares references, so assigning the same bitmap again does not trigger a repaint.
			if ((object)_skin == (object)value)
			{
				return;
			}
			_skin = value;
			this.Invalidate();
		}
	}

	private bool ShouldSerializeSkin()
	{
		// WinForms designer pattern: the property is saved only when a skin other than the default
		// is assigned.
		return ((_skin != null) && ((object)_skin != (object)_defaultSkin));
	}

	private void ResetSkin()
	{
		_skin = null;
	}

	protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
	{
		base.OnPaint(e);

		Bitmap bitmap;
		int rightWidth, leftWidth, topHeight, bottomHeight;
		Graphics graphics = e.Graphics;
		rightWidth = 16;
		leftWidth = 16;
		topHeight = 16;
		bottomHeight = 20;
		bitmap = this.Skin;
		// The margins are fixed above, and these clamps keep each one at least 1 pixel.
		if (leftWidth < 1)
		{
			leftWidth = 1;
		}
		if (rightWidth < 1)
		{
			rightWidth = 1;
		}
		if (topHeight < 1)
		{
			topHeight = 1;
		}
		if (bottomHeight < 1)
		{
			bottomHeight = 1;
		}
		// A client area smaller than the margins combined gets no skin at all; for example, a
		// width of 31 against 16 + 16.
		if (this.ClientRectangle.Width < leftWidth + rightWidth)
		{
			return;
		}
		if (this.ClientRectangle.Height < topHeight + bottomHeight)
		{
			return;
		}
		// Each corner is cropped into a 32bpp ARGB copy, drawn unscaled, and disposed after
		// drawing.
		using (Image image = ImageEffects.CropBitmap(bitmap, new Rectangle(0, 0, leftWidth, topHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
		{
			graphics.DrawImage(image, 0, 0);
		}
		using (Image image2 = ImageEffects.CropBitmap(bitmap, new Rectangle(bitmap.Width - rightWidth, 0, rightWidth, topHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
		{
			graphics.DrawImage(image2, this.ClientRectangle.Right - rightWidth, 0);
		}
		using (Image image3 = ImageEffects.CropBitmap(bitmap, new Rectangle(bitmap.Width - rightWidth, bitmap.Height - bottomHeight, rightWidth, bottomHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
		{
			graphics.DrawImage(image3, this.ClientRectangle.Right - rightWidth, this.ClientRectangle.Bottom - bottomHeight);
		}
		using (Image image4 = ImageEffects.CropBitmap(bitmap, new Rectangle(0, bitmap.Height - bottomHeight, leftWidth, bottomHeight), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
		{
			graphics.DrawImage(image4, 0, this.ClientRectangle.Bottom - bottomHeight);
		}

		// Edges and center map a source strip onto a stretched destination, with each source span
		// one pixel shorter than the space between the margins. Example: with a 64-pixel-wide skin
		// and a 200-pixel-wide panel, the top strip takes source x 16, width 31, and draws it 168
		// wide.
		graphics.DrawImage(bitmap, new RectangleF((float)leftWidth, 0f, (float)(this.ClientRectangle.Width - leftWidth - rightWidth), (float)topHeight), new RectangleF((float)leftWidth, 0f, (float)(bitmap.Width - leftWidth - rightWidth - 1), (float)topHeight), GraphicsUnit.Pixel);
		graphics.DrawImage(bitmap, new RectangleF((float)leftWidth, (float)(this.ClientRectangle.Bottom - bottomHeight), (float)(this.ClientRectangle.Width - leftWidth - rightWidth), (float)bottomHeight), new RectangleF((float)leftWidth, (float)(bitmap.Height - bottomHeight), (float)(bitmap.Width - leftWidth - rightWidth - 1), (float)bottomHeight), GraphicsUnit.Pixel);
		graphics.DrawImage(bitmap, new RectangleF(0f, (float)topHeight, (float)leftWidth, (float)(this.ClientRectangle.Height - topHeight - bottomHeight)), new RectangleF(0f, (float)topHeight, (float)leftWidth, (float)(bitmap.Height - topHeight - bottomHeight - 1)), GraphicsUnit.Pixel);
		graphics.DrawImage(bitmap, new RectangleF((float)(this.ClientRectangle.Right - rightWidth), (float)topHeight, (float)rightWidth, (float)(this.ClientRectangle.Height - topHeight - bottomHeight)), new RectangleF((float)(bitmap.Width - rightWidth), (float)topHeight, (float)rightWidth, (float)(bitmap.Height - topHeight - bottomHeight - 1)), GraphicsUnit.Pixel);
		// ClientRectangle starts at 0, so Right minus both margins equals the width used for the
		// edges above.
		graphics.DrawImage(bitmap, new RectangleF((float)leftWidth, (float)topHeight, (float)(this.ClientRectangle.Right - rightWidth - leftWidth), (float)(this.ClientRectangle.Height - topHeight - bottomHeight)), new RectangleF((float)leftWidth, (float)topHeight, (float)(bitmap.Width - rightWidth - leftWidth - 1), (float)(bitmap.Height - topHeight - bottomHeight - 1)), GraphicsUnit.Pixel);
	}
}
