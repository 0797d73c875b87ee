/*
 * Shows a message that fills a themed control; OnNotSupported adds a close button and, when a link
 * was given, a link label. The button closes with Success. Clicking the link opens a new message
 * showing the URL if it has a network prefix, and otherwise copies it to the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class MessageForm : ThemedUserControl
{
	private IContainer components;
	private ContentHostControl contentHost;
	private Uri link;

	public MessageForm(string message, Uri link) : base((LicenseItem)null)
	{
		// A null message throws before any control is built.
		CallerGuard.ThrowIfNull(message, StringResolver.Lookup(966145766));
		this.InitializeComponent();
		this.DockPadding.All = 8;
		this.DockPadding.Bottom = 32;
		this.link = link;
		this.contentHost.Text = message;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.contentHost = new ContentHostControl();
		this.SuspendLayout();
		this.contentHost.BackColor = Color.Transparent;
		this.contentHost.Dock = DockStyle.Fill;
		this.contentHost.Location = new Point(8, 8);
		this.contentHost.Name = StringResolver.Lookup(966155489);
		this.contentHost.Size = new Size(674, 381);
		this.contentHost.TabIndex = 0;
		this.Controls.Add(this.contentHost);
		this.Name = StringResolver.Lookup(966155506);
		this.ResumeLayout(false);
	}

	protected internal override void OnNotSupported()
	{
		Button button = this.CreateButton(StringResolver.Lookup(966146425));
		button.Click += this.OnCloseClick;
		if (this.link != null)
		{
			this.CreateLabel(this.link.ToString(), this.link.ToString(), ImageResources.LoadImage18()).Click += this.OnLinkClick;
		}
		button.Focus();
		// One button serves as both accept and cancel button, so both paths run the same close.
		this.Session.AcceptButton = button;
		this.Session.CancelButton = button;
	}

	private void OnLinkClick(object sender, EventArgs e)
	{
		HyperlinkLabel label = (HyperlinkLabel)sender;
		if (CompatibilityHelper.IsNetworkPrefixed(label.Url))
		{
			// The replacement is given no link, so it adds no link label of its own.
			this.SwitchTo(new MessageForm(label.Url, null), null);
			return;
		}
		ClipboardHelper.SetText(label.Url, true);
	}

	private void OnCloseClick(object sender, EventArgs e)
	{
		this.SetAction(ResultCode.Success);
	}

	protected internal override void RefreshTheme()
	{
		base.RefreshTheme();
		this.contentHost.Font = this.Session.GetContentFont();
		this.contentHost.ForeColor = this.GetThemeColor(Color.White, StringResolver.Lookup(966132267), new string[0]);
	}
}
