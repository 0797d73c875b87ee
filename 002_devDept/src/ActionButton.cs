using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Flat push button of the licensing pages. A primary button is filled with the accent colour
/// (the colour of the theme's SubStyle once one is set, else the system highlight); a secondary one keeps the page background.
/// </summary>
internal partial class ActionButton : Button
{
	private bool isPrimary = true;
	private bool drawBorder = true;
	private bool drawFocusRectangle = true;
	private Color accentColor = SystemColors.Highlight;

	public ActionButton()
	{
		SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
	}

	public bool IsPrimary
	{
		get { return isPrimary; }
		set { isPrimary = value; Invalidate(); }
	}

	public bool DrawBorder
	{
		get { return drawBorder; }
		set { drawBorder = value; Invalidate(); }
	}

	public bool DrawFocusRectangle
	{
		get { return drawFocusRectangle; }
		set { drawFocusRectangle = value; Invalidate(); }
	}


	protected override void OnPaint(PaintEventArgs e)
	{
		Graphics g = e.Graphics;
		Rectangle bounds = ClientRectangle;
		Color accent = accentColor;
		Color back = isPrimary ? accent : (Parent != null ? Parent.BackColor : BackColor);
		Color fore = isPrimary ? Color.White : ForeColor;
		if (!Enabled)
		{
			back = ControlPaint.Light(back);
			fore = SystemColors.GrayText;
		}
		using (SolidBrush brush = new SolidBrush(back))
		{
			g.FillRectangle(brush, bounds);
		}
		if (Image != null)
		{
			Rectangle imageBounds = new Rectangle(bounds.X + (bounds.Width - Image.Width) / 2, bounds.Y + (bounds.Height - Image.Height) / 2, Image.Width, Image.Height);
			g.DrawImage(Image, imageBounds);
		}
		TextRenderer.DrawText(g, Text, Font, bounds, fore, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		if (drawBorder)
		{
			using (Pen pen = new Pen(isPrimary ? ControlPaint.Dark(accent) : accent))
			{
				g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
		}
		if (drawFocusRectangle && Focused && ShowFocusCues)
		{
			Rectangle focus = bounds;
			focus.Inflate(-3, -3);
			ControlPaint.DrawFocusRectangle(g, focus, fore, back);
		}
	}
}
