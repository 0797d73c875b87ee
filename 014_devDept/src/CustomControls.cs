/*
 * Draws a WinForms panel background as a linear, sigmoid or radial gradient between BackColor and
 * a second color, with an optional image painted on top. Each setter stores its value and calls
 * Invalidate, so OnPaint reads the current fields on the next repaint. OnPaint works out a
 * gradient rectangle from the client area, scales it by gradientScale percentages and shifts it by
 * gradientOffset, then fills it with a brush for the chosen mode. The ShouldSerialize and Reset
 * pairs test and restore the default of each field.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#region class GradientPanel

[Serializable]
internal sealed class GradientPanel : Panel
{
	/// <summary>
	/// Color.Empty means no second color is set, and GetGradientColor then falls back to BackColor.
	/// </summary>
	private Color backColor2 = Color.Empty;
	private float gradientAngle;
	private ColoredPanelGradientMode gradientMode;
	private Point gradientOffset = Point.Empty;

	private Image image = null;
	private Point imageOffset = Point.Empty;

	/// <summary>
	/// Percentages of the client width and height, per axis; the default of 100,100 keeps the
	/// gradient at the full client size.
	/// </summary>
	private Point gradientScale = new Point(100, 100);

	public GradientPanel()
	{
		SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
	}

	public Color GetGradientColor()
	{
		if (backColor2 == Color.Empty)
			return BackColor;
		else
			return backColor2;
	}

	public void SetGradientColor(Color value)
	{
		backColor2 = value;
		Invalidate();
	}

	private void ResetBackColor2()
	{
		backColor2 = Color.Empty;
	}

	/// <summary>
	/// OnPaint also uses this as its switch for painting a gradient, so a second color equal to
	/// BackColor gives a plain background.
	/// </summary>
	private bool ShouldSerializeBackColor2()
	{
		return backColor2 != Color.Empty && backColor2 != BackColor;
	}

	public float GetGradientAngle()
	{
		return gradientAngle;
	}

	public void SetGradientAngle(float value)
	{
		gradientAngle = value;
		Invalidate();
	}

	public ColoredPanelGradientMode GetGradientStyle()
	{
		return gradientMode;
	}

	public void SetGradientStyle(ColoredPanelGradientMode value)
	{
		gradientMode = value;
		Invalidate();
	}

	public Point GetGradientOffset()
	{
		return gradientOffset;
	}

	public void SetGradientOffset(Point value)
	{
		gradientOffset = value;
		Invalidate();
	}

	private bool ShouldSerializeGradientOffset()
	{
		return gradientOffset != Point.Empty;
	}

	private void ResetGradientOffset()
	{
		gradientOffset = Point.Empty;
	}

	public Point GetGradientScale()
	{
		return gradientScale;
	}

	public void SetGradientScale(Point value)
	{
		gradientScale = value;
		Invalidate();
	}

	private bool ShouldSerializeGradientScale()
	{
		return gradientScale.X != 100 || gradientScale.Y != 100;
	}

	private void ResetGradientScale()
	{
		gradientScale = new Point(100, 100);
	}

	public Image GetImage()
	{
		return image;
	}

	public void SetImage(Image value)
	{
		image = value;
		Invalidate();
	}

	public Point GetImageOffset()
	{
		return imageOffset;
	}

	public void SetImageOffset(Point value)
	{
		imageOffset = value;
		Invalidate();
	}

	private bool ShouldSerializeImageOffset()
	{
		return imageOffset != Point.Empty;
	}
	private void ResetImageOffset()
	{
		imageOffset = Point.Empty;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		// A zero-sized panel or a BackgroundImage takes the plain base paint, because a gradient
		// brush cannot be built on an empty rectangle.
		if (BackgroundImage == null && ShouldSerializeBackColor2() && Width > 0 && Height > 0)
		{
			Rectangle rect = this.ClientRectangle;
			e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;

			// Base painting comes first so that areas the gradient does not cover keep the normal
			// background. These are the parts outside a scaled or offset rectangle, or outside the
			// radial ellipse.
			if (!gradientScale.IsEmpty || !gradientOffset.IsEmpty || gradientMode == ColoredPanelGradientMode.Radial)
				base.OnPaint(e);

			if (!gradientScale.IsEmpty)
			{
				// A zero percentage on an axis leaves that axis at full size. For example, a width
				// of 200 with X at 50 gives 200 * 50 / 100 = 100.
				if (gradientScale.X != 0)
					rect.Width = (rect.Width * gradientScale.X) / 100;

				if (gradientScale.Y != 0)
					rect.Height = (rect.Height * gradientScale.Y) / 100;
			}

			// The offset moves the already scaled rectangle, so it is not scaled itself.
			if (!gradientOffset.IsEmpty)
			{
				rect.X += gradientOffset.X;
				rect.Y += gradientOffset.Y;
			}

			switch (gradientMode)
			{
				case ColoredPanelGradientMode.Linear:
					using (LinearGradientBrush brush = new LinearGradientBrush(rect, BackColor, GetGradientColor(), gradientAngle)) {
						brush.WrapMode = WrapMode.TileFlipXY;
						e.Graphics.FillRectangle(brush, rect);
					}
					break;
				case ColoredPanelGradientMode.Sigmoid:
					base.OnPaint(e);
					using (LinearGradientBrush brush = new LinearGradientBrush(rect, BackColor, GetGradientColor(), gradientAngle)) {
						brush.WrapMode = WrapMode.TileFlipXY;
						// Three stops at 0, 0.5 and 1 run BackColor to the gradient color and back
						// to BackColor across the brush rectangle.
						ColorBlend cb = new ColorBlend(3);
						cb.Colors = new Color[] {
						BackColor,
						GetGradientColor(),
						BackColor
					};

						cb.Positions = new float[] { 0, 0.5f, 1 };
						brush.InterpolationColors = cb;

						e.Graphics.FillRectangle(brush, rect);
					}
					break;
				case ColoredPanelGradientMode.Radial:
					using (GraphicsPath gpath = new GraphicsPath())
					{
						// The ellipse is inscribed in the rectangle, with the gradient color at
						// its center and BackColor at its edge.
						gpath.AddEllipse(rect);
						using (PathGradientBrush pgbrush = new PathGradientBrush(gpath)) {
							pgbrush.CenterColor = GetGradientColor();
							pgbrush.SurroundColors = new Color[] { BackColor };
							e.Graphics.FillPath(pgbrush, gpath);
						};
					}
					break;
			}
		}
		else
		{
			base.OnPaint(e);
		}

		// The image is drawn after either branch, at its offset from the client origin, so it
		// always sits above the background.
		if (image != null)
			e.Graphics.DrawImage(image, imageOffset);
	}
}

#endregion


#region class ColoredPanelGradientMode

 /// <summary>
///    Specifies the gradient style of the <see cref="GradientPanel"/>.
/// </summary>
[Serializable()]
internal enum ColoredPanelGradientMode
{
	/// <summary>The gradient flows linearly, at the gradient angle, from the <b>BackColor</b> to the gradient color.</summary>
    Linear,
	/// <summary>The gradient flows sigmoidally (colors a -> b -> a) from the <b>BackColor</b> to the gradient color to the <b>BackColor</b>.</summary>
    Sigmoid,
	/// <summary>The gradient flows radially from the gradient color to the <b>BackColor</b>.</summary>
    Radial
}

#endregion
