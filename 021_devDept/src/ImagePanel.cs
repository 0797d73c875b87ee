/*
 * Provides a themed control with a left sidebar that shows a menu icon and a fill content panel
 * whose painting is handed to this control. Icons assigned before the window handle exists are
 * kept in fields and applied in OnHandleCreated; after that the setters write straight to the
 * picture boxes, swapping images through the session's ReplaceImage. The large and small icons
 * exclude each other: a visible large icon hides the small one. RefreshTheme reapplies colors and
 * images from the application's color and image tables and picks an icon from IconName when no
 * icon was set from outside.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal class ImagePanel : ThemedUserControl
{
	private sealed class ParentContentPanel : HiddenPanel
	{
		public ParentContentPanel()
		{
		}

		/// <summary>
		/// Shifts the origin by this panel's position so content painted by the parent lines up
		/// with where the panel sits inside it; the saved state is restored so later painting is
		/// not left translated.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			ThemedUserControl parentControl = base.Parent as ThemedUserControl;
			if (parentControl != null)
			{
				System.Drawing.Drawing2D.GraphicsState gstate = e.Graphics.Save();
				e.Graphics.TranslateTransform((float)(-base.Left), (float)(-base.Top));
				parentControl.PaintContent(e);
				e.Graphics.Restore(gstate);
				return;
			}
			base.OnPaint(e);
		}
	}

	protected GradientPanel sidebar;

	protected HiddenPanel contentPanel;

	private PictureBox pb_SmallMenuIcon;

	private IconBox pic_LargeMenuIcon;

	private GradientPanel pnl_Edge;

	private Image ie_SmallMenuIcon;

	private Image ie_LargeMenuIcon;

	private bool forceUpdateIcons;

	private string iconName = StringResolver.Lookup(966176656);

	protected ImagePanel(LicenseComponent2 form) : base(form)
	{
		base.DockPadding.All = 0;
		this.InitializeComponent();
		this.sidebar.BackgroundImageLayout = ImageLayout.None;
		this.contentPanel.BackgroundImageLayout = ImageLayout.None;
		this.sidebar.BackgroundImageTiled = true;
		this.sidebar.Paint += new PaintEventHandler(this.CaptionPanel_Paint);
	}

	/// <summary>
	/// Parameterless constructor exists for the designer only and throws when used at run time.
	/// </summary>
	private ImagePanel() : this(null)
	{
		if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
		{
			throw new NotSupportedException(StringResolver.Lookup(966176610));
		}
	}

	/// <summary>
	/// Design-time marker: fills the bottom 21 pixels of the 170-pixel-wide sidebar, measured from
	/// this control's height.
	/// </summary>
	private void CaptionPanel_Paint(object sender, PaintEventArgs e)
	{
		if (base.DesignMode)
		{
			e.Graphics.FillRectangle(Brushes.Black, new Rectangle(0, base.Height - 21, 170, 21));
		}
	}

	private void InitializeComponent()
	{
		this.sidebar = new GradientPanel();
		this.pic_LargeMenuIcon = new IconBox();
		this.pb_SmallMenuIcon = new PictureBox();
		this.pnl_Edge = new GradientPanel();
		this.contentPanel = new ParentContentPanel();
		this.sidebar.SuspendLayout();
		base.SuspendLayout();
		this.sidebar.GradientColor = Color.FromArgb(91, 151, 226);
		this.sidebar.Controls.Add(this.pic_LargeMenuIcon);
		this.sidebar.Controls.Add(this.pb_SmallMenuIcon);
		this.sidebar.Controls.Add(this.pnl_Edge);
		this.sidebar.Dock = DockStyle.Left;
		this.sidebar.GradientOffset = new Point(0, 30);
		this.sidebar.GradientScale = new Point(200, 75);
		this.sidebar.GradientStyle = GradientMode.Radial;
		this.sidebar.PanelImage = null;
		this.sidebar.ImageOffset = new Point(15, 45);
		this.sidebar.Location = new Point(8, 8);
		this.sidebar.Name = StringResolver.Lookup(966176563);
		this.sidebar.Size = new Size(170, 405);
		this.sidebar.TabIndex = 1;
		this.pic_LargeMenuIcon.BackColor = Color.Transparent;
		this.pic_LargeMenuIcon.Location = new Point(20, 20);
		this.pic_LargeMenuIcon.Name = StringResolver.Lookup(966176515);
		this.pic_LargeMenuIcon.DrawBorder = false;
		this.pic_LargeMenuIcon.Size = new Size(130, 115);
		this.pic_LargeMenuIcon.SizeMode = PictureBoxSizeMode.Zoom;
		this.pic_LargeMenuIcon.TabIndex = 3;
		this.pic_LargeMenuIcon.TabStop = false;
		this.pic_LargeMenuIcon.Visible = false;
		this.pb_SmallMenuIcon.BackColor = Color.Transparent;
		this.pb_SmallMenuIcon.Location = new Point(92, 30);
		this.pb_SmallMenuIcon.Name = StringResolver.Lookup(966146065);
		this.pb_SmallMenuIcon.Size = new Size(48, 48);
		this.pb_SmallMenuIcon.SizeMode = PictureBoxSizeMode.Zoom;
		this.pb_SmallMenuIcon.TabIndex = 1;
		this.pb_SmallMenuIcon.TabStop = false;
		this.pb_SmallMenuIcon.Visible = false;
		this.pnl_Edge.GradientColor = Color.FromArgb(233, 253, 255);
		this.pnl_Edge.Dock = DockStyle.Right;
		this.pnl_Edge.GradientAngle = 90f;
		this.pnl_Edge.GradientOffset = new Point(0, 25);
		this.pnl_Edge.GradientScale = new Point(100, 75);
		this.pnl_Edge.GradientStyle = GradientMode.Linear;
		this.pnl_Edge.PanelImage = null;
		this.pnl_Edge.ImageOffset = new Point(0, 0);
		this.pnl_Edge.Location = new Point(169, 0);
		this.pnl_Edge.Name = StringResolver.Lookup(966176543);
		this.pnl_Edge.Size = new Size(1, 405);
		this.pnl_Edge.TabIndex = 0;
		this.contentPanel.Dock = DockStyle.Fill;
		this.contentPanel.Location = new Point(178, 8);
		this.contentPanel.Name = StringResolver.Lookup(966176483);
		this.contentPanel.Size = new Size(498, 405);
		this.contentPanel.TabIndex = 0;
		base.Controls.Add(this.contentPanel);
		base.Controls.Add(this.sidebar);
		base.Name = StringResolver.Lookup(966176499);
		base.Size = new Size(684, 421);
		this.sidebar.ResumeLayout(false);
		base.ResumeLayout(false);
	}

	[Category("Appearance")]
	public Image SmallIcon
	{
		get
		{
			// Before the handle exists the buffered value is returned, since the picture box has
			// not received it yet.
			if (!base.IsHandleCreated)
			{
				return this.ie_SmallMenuIcon;
			}
			return this.pb_SmallMenuIcon.Image;
		}
		set
		{
			if (base.IsHandleCreated)
			{
				this.pb_SmallMenuIcon.Image = base.GetSession().ReplaceImage(value, this.pb_SmallMenuIcon.Image);
				// A non-null small icon clears and hides the large icon; a null one leaves the
				// large icon alone.
				if (value != null)
				{
					this.pic_LargeMenuIcon.Visible = false;
					this.pic_LargeMenuIcon.Image = base.GetSession().ReplaceImage(null, this.pic_LargeMenuIcon.Image);
				}
				// The small icon shows only when the large one is hidden and the small box
				// actually holds an image.
				this.pb_SmallMenuIcon.Visible = (!this.pic_LargeMenuIcon.Visible && this.pb_SmallMenuIcon.Image != null);
			}
			else
			{
				this.ie_SmallMenuIcon = value;
			}
			// Any assignment clears the theme flag, so a later RefreshTheme replaces these icons
			// only if all of them are null; RefreshTheme sets the flag again after choosing its
			// own icon.
			this.forceUpdateIcons = false;
		}
	}

	[Category("Appearance")]
	public Image LargeIcon
	{
		get
		{
			if (!base.IsHandleCreated)
			{
				return this.ie_LargeMenuIcon;
			}
			return this.pic_LargeMenuIcon.Image;
		}
		set
		{
			if (base.IsHandleCreated)
			{
				this.pic_LargeMenuIcon.Image = base.GetSession().ReplaceImage(value, this.pic_LargeMenuIcon.Image);
				// Visibility follows the assigned value, so clearing the large icon lets an
				// existing small icon reappear.
				this.pic_LargeMenuIcon.Visible = (value != null);
				this.pb_SmallMenuIcon.Visible = (!this.pic_LargeMenuIcon.Visible && this.pb_SmallMenuIcon.Image != null);
			}
			else
			{
				this.ie_LargeMenuIcon = value;
			}
			this.forceUpdateIcons = false;
		}
	}

	[Category("Appearance")]
	[DefaultValue("DefaultIcon")]
	public string IconName
	{
		get
		{
			return this.iconName;
		}
		set
		{
			this.iconName = value;
		}
	}

	protected override void OnHandleCreated(EventArgs e)
	{
		base.OnHandleCreated(e);
		// Pushes buffered icons through the setters only when they differ from what the boxes
		// already hold.
		if (this.ie_SmallMenuIcon != this.pb_SmallMenuIcon.Image)
		{
			this.SmallIcon = this.ie_SmallMenuIcon;
		}
		if (this.ie_LargeMenuIcon != this.pic_LargeMenuIcon.Image)
		{
			this.LargeIcon = this.ie_LargeMenuIcon;
		}
		// Recomputed from the buffered small icon because the setters may have been skipped.
		this.pb_SmallMenuIcon.Visible = (!this.pic_LargeMenuIcon.Visible && this.ie_SmallMenuIcon != null);
	}

	protected internal override void RefreshTheme()
	{
		base.RefreshTheme();
		this.sidebar.BackColor = AppHost.GetInstance().GetColorTable()[StringResolver.Lookup(966176563), new string[]
		{
			StringResolver.Lookup(966141815),
			StringResolver.Lookup(966141763)
		}];
		this.sidebar.GradientColor = AppHost.GetInstance().GetColorTable()[StringResolver.Lookup(966176452), new string[]
		{
			StringResolver.Lookup(966145692)
		}];
		this.pnl_Edge.GradientColor = AppHost.GetInstance().GetColorTable()[StringResolver.Lookup(966176467), new string[]
		{
			StringResolver.Lookup(966141484)
		}];
		this.pnl_Edge.BackColor = AppHost.GetInstance().GetColorTable()[StringResolver.Lookup(966141509), new string[]
		{
			StringResolver.Lookup(966176563),
			StringResolver.Lookup(966141815),
			StringResolver.Lookup(966141763)
		}];
		// A themed sidebar background replaces the one-pixel edge panel; without one the edge
		// panel is shown and the background cleared.
		Bitmap image = AppHost.GetInstance().GetImageTable()[StringResolver.Lookup(966141855)];
		if (image == null)
		{
			this.pnl_Edge.Visible = true;
			this.sidebar.BackgroundImage = null;
		}
		else
		{
			this.pnl_Edge.Visible = false;
			this.sidebar.BackgroundImage = base.GetSession().ReplaceImage(image, this.sidebar.BackgroundImage);
		}
		this.sidebar.PanelImage = base.GetSession().ReplaceImage(AppHost.GetInstance().GetImageTable()[StringResolver.Lookup(966176422)], this.sidebar.PanelImage);
		// Picks an icon when the previous one came from the theme or when no icon has been set in
		// any form.
		if (this.forceUpdateIcons || (this.pic_LargeMenuIcon.Image == null && this.pb_SmallMenuIcon.Image == null && this.ie_LargeMenuIcon == null && this.ie_SmallMenuIcon == null))
		{
			if (this.iconName != null)
			{
				// IconName is comma separated, for example "A,B": "A" is the lookup key and the
				// whole array {"A","B"} is passed along with it.
				string[] array = this.iconName.Split(new char[]
				{
					','
				});
				Image image2 = AppHost.GetInstance().GetImageTable()[array[0], array];
				if (image2 != null)
				{
					// Anything over 48 pixels in either direction counts as large, so 64x32 goes
					// to LargeIcon and 48x48 to SmallIcon.
					if (image2.Width > 48 || image2.Height > 48)
					{
						this.LargeIcon = image2;
					}
					else
					{
						this.SmallIcon = image2;
					}
				}
				else
				{
					// With no table image, each name is matched against two resolved strings to
					// choose a built-in image, otherwise a default one; the loop stops at the
					// first name that yields a non-null SmallIcon.
					string[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						string text = array2[i];
						if (text != null && text == StringResolver.Lookup(966176438))
						{
							this.SmallIcon = ImageResources.LoadImage04();
						}
						else if (text != null && text == StringResolver.Lookup(966176412))
						{
							this.SmallIcon = ImageResources.LoadImage06();
						}
						else
						{
							this.SmallIcon = ImageResources.LoadImage05();
						}
						if (this.SmallIcon != null)
						{
							break;
						}
					}
				}
			}
			else
			{
				// A null IconName falls back to the default built-in image.
				this.SmallIcon = ImageResources.LoadImage05();
			}
			this.forceUpdateIcons = true;
		}
	}
}
