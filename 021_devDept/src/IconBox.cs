using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The picture box of the licence UI's icons (the page icon, error and warning icons, the logo,
/// the required-field mark). With ShowShadow the image is painted with the default DropShadow
/// through ImageEffects, scaled as SizeMode asks; DrawBorder draws a one-pixel border in the
/// fore colour. The designer code of the pages writes both only when they are turned off.
/// </summary>
internal sealed class IconBox : PictureBox
{
	private bool showShadow = true;

	private bool drawBorder = true;

	private readonly DropShadow shadow = new DropShadow();

	public IconBox()
	{
		SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
	}

	[Category("Appearance")]
	[DefaultValue(true)]
	public bool ShowShadow
	{
		get
		{
			return showShadow;
		}
		set
		{
			showShadow = value;
			Invalidate();
		}
	}

	[Category("Appearance")]
	[DefaultValue(true)]
	public bool DrawBorder
	{
		get
		{
			return drawBorder;
		}
		set
		{
			drawBorder = value;
			Invalidate();
		}
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Image image = Image;
		if (showShadow && image != null)
		{
			Rectangle bounds = GetImageBounds(image.Size);
			if (bounds.Size == image.Size)
			{
				ImageEffects.DrawWithShadow(e.Graphics, image, shadow, bounds);
			}
			else if (bounds.Width > 0 && bounds.Height > 0)
			{
				using (Bitmap scaled = new Bitmap(image, bounds.Size))
				{
					ImageEffects.DrawWithShadow(e.Graphics, scaled, shadow, bounds);
				}
			}
		}
		else
		{
			base.OnPaint(e);
		}
		if (drawBorder)
		{
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ForeColor, ButtonBorderStyle.Solid);
		}
	}

	/// <summary>
	/// Where the image goes in the client area for the SizeMode: Normal at the top-left corner,
	/// CenterImage centred, StretchImage filling it, Zoom scaled to fit keeping the aspect ratio and
	/// centred, AutoSize as Normal.
	/// </summary>
	private Rectangle GetImageBounds(Size imageSize)
	{
		Rectangle client = ClientRectangle;
		switch (SizeMode)
		{
			case PictureBoxSizeMode.CenterImage:
				return new Rectangle(client.X + (client.Width - imageSize.Width) / 2, client.Y + (client.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
			case PictureBoxSizeMode.StretchImage:
				return client;
			case PictureBoxSizeMode.Zoom:
				float scale = System.Math.Min((float)client.Width / imageSize.Width, (float)client.Height / imageSize.Height);
				int width = (int)(imageSize.Width * scale);
				int height = (int)(imageSize.Height * scale);
				return new Rectangle(client.X + (client.Width - width) / 2, client.Y + (client.Height - height) / 2, width, height);
			default:
				return new Rectangle(client.Location, imageSize);
		}
	}
}
