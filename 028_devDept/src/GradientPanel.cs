/*
 * Paints the panel background as a gradient from BackColor to a second color, then draws an
 * optional image on top. Each appearance setter stores its field and calls Invalidate, so the next
 * OnPaint uses the new value. OnPaint draws a gradient only when there is no BackgroundImage, the
 * panel has a non-zero size, and the second color is set and differs from BackColor. Otherwise it
 * falls back to normal painting. The ShouldSerialize and Reset pairs define each property's
 * default value: an empty point for the offsets and 100,100 for the scale.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics;

[Serializable]
internal sealed class GradientPanel : dje_zYQ2FAX9MWWA5SUC2NRTUET6XU5ZQ_ejd
{
	public GradientPanel()
	{
		// ResizeRedraw repaints the whole panel on every resize, so the gradient is recomputed for
		// the new client size. SupportsTransparentBackColor allows a transparent BackColor.
		this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never), Category("Appearance")]
	public Color GradientColor
	{
		get
		{
			// Empty means no second color was set. Returning BackColor then makes the gradient a
			// single color, and ShouldSerializeBackColor2 stays false, so OnPaint skips the
			// gradient path.
			if (backColor2 == Color.Empty)
			{
				return this.BackColor;
			}
			else
			{
				return backColor2;
			}
		}
		set
		{
			backColor2 = value;
			Invalidate();
		}
	}

	private void ResetBackColor2()
	{
		backColor2 = Color.Empty;
	}

	private bool ShouldSerializeBackColor2()
	{
		// OnPaint also uses this as its test for whether a gradient should be painted at all.
		return ((backColor2 != Color.Empty) && (backColor2 != this.BackColor));
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never), NotifyParentProperty(true), Category("Appearance"),
	DefaultValue(0f), Description("The angle of the gradient.")]
	public float GradientAngle
	{
		get
		{
			return gradientAngle;
		}
		set
		{
			gradientAngle = value;
			Invalidate();
		}
	}

	[DefaultValue(dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Linear), DebuggerBrowsable(DebuggerBrowsableState.Never),
	Description("Style of gradient to use."), NotifyParentProperty(true), Category("Appearance")]
	public dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd GradientStyle
	{
		get
		{
			return gradientStyle;
		}
		set
		{
			gradientStyle = value;
			Invalidate();
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never), Description("Offset of the starting point of the gradient."),
	NotifyParentProperty(true), Category("Appearance")]
	public Point GradientOffset
	{
		get
		{
			return gradientOffset;
		}
		set
		{
			gradientOffset = value;
			Invalidate();
		}
	}
	private bool ShouldSerializeGradientOffset()
	{
		return GradientOffset != Point.Empty;
	}
	private void ResetGradientOffset()
	{
		gradientOffset = Point.Empty;
	}

	[NotifyParentProperty(true), Description("Amount to scale the gradient."), Category("Appearance"),
	DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point GradientScale
	{
		get
		{
			return   gradientScale;
		}
		set
		{
			gradientScale = value;
			Invalidate();
		}
	}
	private bool ShouldSerializeGradientScale()
	{
		// The scale is a percentage per axis, so 100,100 leaves the client rectangle unchanged.
		return ((gradientScale.X != 100) || (gradientScale.Y != 100));
	}
	private void ResetGradientScale()
	{
		gradientScale = new Point(100, 100);
	}

	[Description("An image to display on the panel."), DebuggerBrowsable(DebuggerBrowsableState.Never),
	DefaultValue(null), NotifyParentProperty(true), Category("Appearance")]
	public Image PanelImage
	{
		get
		{
			return image;
		}
		set
		{
			image = value;
			Invalidate();
		}
	}

	[Description("Offset of the image."), Category("Appearance"), NotifyParentProperty(true),
	DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Point ImageOffset
	{
		get
		{
			return imageOffset;
		}
		set
		{
			imageOffset = value;
			Invalidate();
		}
	}
	private bool ShouldSerializeImageOffset()
	{
		return ImageOffset != Point.Empty;
	}
	private void ResetImageOffset()
	{
		imageOffset = Point.Empty;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		if (BackgroundImage == null && ShouldSerializeBackColor2() && this.Width > 0 && this.Height > 0)
		{
			Rectangle rectangle = this.ClientRectangle;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

			// A scaled, offset or radial gradient may leave parts of the client area uncovered, so
			// base painting fills the background first. The default scale of 100,100 is not
			// IsEmpty, so this branch also runs in the default case.
			if (!gradientScale.IsEmpty || !gradientOffset.IsEmpty || gradientStyle == dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Radial)
				base.OnPaint(e);

			// IsEmpty is true only when both components are zero. A single zero component leaves
			// that axis at full size.
			if (!gradientScale.IsEmpty)
			{
				// Integer percent scaling: a width of 200 with X = 50 gives 200 * 50 / 100 = 100.
				if (gradientScale.X != 0)
					rectangle.Width = rectangle.Width * gradientScale.X / 100;
				if (gradientScale.Y != 0)
					rectangle.Height = rectangle.Height * gradientScale.Y / 100;
			}
			if (!gradientOffset.IsEmpty)
			{
				rectangle.X += gradientOffset.X;
				rectangle.Y += gradientOffset.Y;
			}

			switch (gradientStyle)
			{
				case dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Linear:
					using (LinearGradientBrush linearGradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rectangle, this.BackColor, GradientColor, gradientAngle, false))
					{
						linearGradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
						e.Graphics.FillRectangle(linearGradientBrush, rectangle);
					}
					break;

				case dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Curved:
					base.OnPaint(e);
					using (LinearGradientBrush curvedBrush = new LinearGradientBrush(rectangle, this.BackColor, GradientColor, gradientAngle, false))
					{
						curvedBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
						// Three stops put BackColor at both ends and GradientColor at the
						// midpoint. The color therefore peaks in the middle of the band along
						// gradientAngle and falls off to either side.
						System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(3);
						blend.Colors = new Color[] { this.BackColor, GradientColor, this.BackColor };
						blend.Positions = new float[] { 0f, 0.5f, 1f };
						curvedBrush.InterpolationColors = blend;
						e.Graphics.FillRectangle(curvedBrush, rectangle);
					}
					break;

				case dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd.Radial:
					using (System.Drawing.Drawing2D.GraphicsPath path = new GraphicsPath())
					{
						// The ellipse is inscribed in the scaled, offset rectangle. The brush
						// fades from GradientColor at the center to BackColor at the rim, and the
						// corners outside the ellipse keep what base painting drew.
						path.AddEllipse(rectangle);
						using (System.Drawing.Drawing2D.PathGradientBrush pathGradientBrush = new PathGradientBrush(path))
						{
							pathGradientBrush.CenterColor = GradientColor;
							pathGradientBrush.SurroundColors = new Color[] { this.BackColor };
							e.Graphics.FillPath(pathGradientBrush, path);
						}
					}
					break;
			}
		}
		else
			base.OnPaint(e);

		// The image is drawn last, at its own size and placed at imageOffset, so it sits above
		// whichever background path ran.
		if (image != null) e.Graphics.DrawImage(image, imageOffset);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Color backColor2 = System.Drawing.Color.Empty;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float gradientAngle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private dje_zCHCT8BW5UEXDHED8M7WLA5NFRT3A_ejd gradientStyle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Point gradientOffset = Point.Empty;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Image image = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Point imageOffset = Point.Empty;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Point  gradientScale = new Point(100, 100);
}
