using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Base of the pages shown inside the activation form (ActivationForm2). The form sets Session
/// when it shows a page, calls OnLoadRequested once per page and OnNotSupported each time the page
/// is shown (pages override it to add their buttons), and reports the page's outcome to
/// Destination when SetAction closes it.
/// </summary>
internal class ThemedUserControl : UserControl
{
	/// <summary>
	/// The form showing this page; set by ActivationForm2.ShowPageCore.
	/// </summary>
	internal ActivationForm2 Session;

	/// <summary>
	/// Receives the outcome when the page is closed with SetAction.
	/// </summary>
	internal ResultCallback Destination;

	/// <summary>
	/// A page that succeeded is not shown again when this is set.
	/// </summary>
	internal bool ReplaceCurrent;

	/// <summary>
	/// Set while the page is shown for the first time; the form clears it once the page has the
	/// focus.
	/// </summary>
	internal bool FooterShown = true;

	private readonly LicenseComponent2 model;

	private bool headerShown = true;

	private bool locked;

	protected ThemedUserControl(LicenseComponent2 model)
	{
		this.model = model;
		SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		Size = new Size(684, 421);
		DockPadding.All = 8;
		BackgroundImageLayout = ImageLayout.None;
		AutoScaleMode = AutoScaleMode.Dpi;
	}

	public ActivationForm2 GetSession()
	{
		return Session;
	}

	public LicenseComponent2 GetModel()
	{
		return model;
	}

	public bool GetFooterShown()
	{
		return FooterShown;
	}

	/// <summary>
	/// While false, the form refuses to close (a page counting down keeps it open).
	/// </summary>
	public bool GetHeaderShown()
	{
		return headerShown;
	}

	public void SetHeaderShown(bool value)
	{
		headerShown = value;
	}

	/// <summary>
	/// A locked page keeps the form's info panel open.
	/// </summary>
	public bool GetLocked()
	{
		return locked;
	}

	protected internal virtual void OnLoadRequested(LicenseSession validator)
	{
	}

	/// <summary>
	/// Called each time the form shows the page; every page adds its own buttons here.
	/// </summary>
	protected internal virtual void OnNotSupported()
	{
		throw new NotSupportedException();
	}

	protected internal virtual void OnActivated()
	{
		Control accept = Session != null ? Session.AcceptButton as Control : null;
		if (accept != null)
		{
			accept.Focus();
		}
	}

	/// <summary>
	/// Focuses the form's accept button when asked to.
	/// </summary>
	protected internal virtual void FocusDefaultButton(bool focus)
	{
		if (focus)
		{
			OnActivated();
		}
	}

	protected internal virtual void RefreshTheme()
	{
		Invalidate(true);
	}

	protected internal virtual void OnContentChanged(EventArgs e)
	{
		RefreshTheme();
	}

	protected internal virtual void HandleKeyDown(object sender, KeyEventArgs e)
	{
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		PaintContent(e);
	}

	/// <summary>
	/// Paints the page background. A background image is drawn offset by the parent's location,
	/// so child panels that call this line up with the page.
	/// </summary>
	internal void PaintContent(PaintEventArgs e)
	{
		base.OnPaintBackground(e);
		base.OnPaint(e);
		if (BackgroundImage != null)
		{
			Point location = Parent == null ? Location : Parent.Location;
			e.Graphics.DrawImage(BackgroundImage, 0, 0, new Rectangle(location.X, location.Y, Width, Height), GraphicsUnit.Pixel);
		}
	}

	/// <summary>
	/// Color.Empty from the theme means the name is unknown, so the default is used.
	/// </summary>
	protected Color GetThemeColor(Color defaultColor, string name, string[] fallbackNames)
	{
		if (Session == null || Session.GetTheme() == null)
		{
			return defaultColor;
		}
		Color color = Session.GetTheme().GetColorMap()[name, fallbackNames];
		return color == Color.Empty ? defaultColor : color;
	}

	/// <summary>
	/// Adds a button to the form's button bar. The width is the measured text plus 20 scaled
	/// pixels, but never less than 95 scaled pixels. spacing -1 takes the bar's default gap.
	/// </summary>
	protected Button CreateButton(string text, int spacing)
	{
		ActionButton button = new ActionButton();
		button.Height = (int)(27 * ScaleHelper.ScalingLevel.Height);
		button.Top = 2;
		button.Name = text;
		button.Text = text;
		using (Bitmap bitmap = new Bitmap(1, 1))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			SizeF size = g.MeasureString(button.Text, Font, Session.Width, format);
			float minWidth = 95 * ScaleHelper.ScalingLevel.Width;
			button.Width = size.Width > minWidth ? (int)Math.Ceiling(size.Width) + (int)(20 * ScaleHelper.ScalingLevel.Width) : (int)minWidth;
		}
		Session.AddButton(button, spacing);
		return button;
	}

	protected Button CreateButton(string text)
	{
		return CreateButton(text, -1);
	}

	/// <summary>
	/// Adds a link label to the button bar; a null text shows the url itself.
	/// </summary>
	protected Label CreateLabel(string text, string url, Image image)
	{
		HyperlinkLabel label = new HyperlinkLabel();
		label.Text = text ?? url;
		label.Url = url;
		label.Image = image;
		label.AutoSize = true;
		label.TextAlign = ContentAlignment.MiddleLeft;
		label.Top = -1;
		Session.AddButton(label, -1);
		// Added with AutoSize on so its natural width can be read, then frozen at that width plus 8.
		int width = label.Width;
		label.AutoSize = false;
		label.Height = 32;
		label.Width = width + 8;
		label.Top = 0;
		return label;
	}

	/// <summary>
	/// Empties the button bar before the page adds its buttons again.
	/// </summary>
	protected void ResetPage()
	{
		Session.RebuildButtonBar();
	}

	protected void AddItems(ControlState state, params Control[] controls)
	{
		Session.SetControlsVisible(state, controls);
	}

	/// <summary>
	/// Closes the page with the given outcome, which goes to Destination.
	/// </summary>
	protected void SetAction(ResultCode outcome)
	{
		Session.CloseWithOutcome(outcome);
	}

	/// <summary>
	/// Shows another page on top of this one; callback receives that page's outcome.
	/// </summary>
	protected void SwitchTo(ThemedUserControl page, ResultCallback callback)
	{
		Session.GetHostContext().ShowDialogView(page, false, callback);
	}

	/// <summary>
	/// Shows the page the host's member names, for this page's model when no host is given.
	/// </summary>
	public void Navigate(ILicenseHost host, string memberName, ResultCallback callback, bool replaceCurrent)
	{
		Session.GetHostContext().ShowLicenseForm(host, memberName, callback, replaceCurrent);
	}

	public void Navigate(ILicenseHost host, string memberName, ResultCallback callback)
	{
		Navigate(host, memberName, callback, false);
	}

	public void Navigate(string memberName, ResultCallback callback, bool replaceCurrent)
	{
		Navigate(GetModel() as ILicenseHost, memberName, callback, replaceCurrent);
	}

	public void Navigate(string memberName, ResultCallback callback)
	{
		Navigate(memberName, callback, false);
	}

	/// <summary>
	/// Themed message box, shown over the activation form. Called off the UI thread it is
	/// re-entered on the UI thread.
	/// </summary>
	protected DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
		if (IsDisposed)
		{
			return DialogResult.None;
		}
		if (InvokeRequired)
		{
			return (DialogResult)Invoke(new Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>(ShowMessage), new object[] { text, caption, buttons, icon });
		}
		using (MessageDialog dialog = new MessageDialog(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1, DialogOptions.SupportButtons, null))
		{
			return Session.GetHostContext().ShowFormDialog(dialog);
		}
	}
}
