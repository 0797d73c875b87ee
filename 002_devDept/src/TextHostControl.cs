/*
 * Shows its Text either in a docked ShadowLabel or, when the text is a URL, in a docked TextPanel
 * loaded with a resource URI built from it. usesPanel tells which child is in front and which one
 * Text reads back. Each child is created on first need and then kept, so switching only changes
 * which one is brought to front. In design mode no child is used: Text goes to the base property
 * and OnPaint draws it itself. Message 791 sets printRequested, and the next paint forwards that
 * message with the paint device context to the panel.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

/// <exclude> /// </exclude>
internal sealed class TextHostControl : System.Windows.Forms.Control
{
	#region new methods...

	public TextHostControl()
	{
		SetStyle(ControlStyles.SupportsTransparentBackColor, true);
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// Exceptions from disposing the panel are caught and ignored; disposing the label has no
		// such guard.
		if (panel != null)
		{
			try
			{
				panel.Dispose();
				panel = null;
			}
			catch { }
		}
		if (label != null)
		{
			label.Dispose();
			label = null;
		}
	}

	#endregion


	#region new properties....

	override public string Text
	{
		get
		{
			if (this.DesignMode)
			{
				return base.Text;
			}
			if (panel != null && usesPanel)
			{
				return panel.amla;
			}

			if (label != null)
			{
				return label.Text;
			}
			// Outside design mode, null is returned when neither child exists yet.
			return null;
		}
		set
		{
			if (this.DesignMode)
			{
				base.Text = value;
				Invalidate();
				return;
			}
			lock (this)
			{
				if (SupportUtilities.IsUrl(value))
				{
					// The panel is only created when none exists, and once made it stays in
					// Controls even after the text switches back to the label.
					if (!usesPanel && panel == null)
					{
						panel = new TextPanel();
						panel.Dock = DockStyle.Fill;
						Controls.Add(panel);
					}

					usesPanel = true;
					panel.BringToFront();
					panel.vok(SupportUtilities.BuildResourceUri(value, LicenseValidator.GetCurrent()).ToString());
				}
				else
				{
					EnsureLabel();
					usesPanel = false;
					label.BringToFront();
					label.Text = value;
				}
			}
		}
	}

	private void EnsureLabel()
	{
		if (label == null)
		{
			label = new ShadowLabel();
			label.BackColor = BackColor;
			label.ForeColor = ForeColor;
			label.Font = Font;
			label.Dock = DockStyle.Fill;
			Controls.Add(label);
		}
	}
	#endregion


	#region Override
	protected override void WndProc(ref Message m)
	{
		if (m.Msg == 791)
		{
			printRequested = true;
		}
		base.WndProc(ref m);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);

		if (printRequested)
		{
			if (usesPanel)
			{
				var hDC = e.Graphics.GetHdc();
				NativeMethods.hfv(panel.Handle, 791, hDC, (System.IntPtr)(22));
				// The device context from GetHdc is released before e.Graphics is used again
				// further down.
				e.Graphics.ReleaseHdc(hDC);
			}
			printRequested = false;
		}

		if (this.DesignMode)
		{
			if (SupportUtilities.IsUrl(base.Text))
			{
				using (SolidBrush foreBrush = new SolidBrush(this.ForeColor))
				{
					e.Graphics.DrawString(StringTable.plg(-908920192), Font, foreBrush, 0, 0, StringFormat.GenericDefault);
				}
			}
			else
			{
				using (SolidBrush foreBrush = new SolidBrush(this.ForeColor))
				{
					e.Graphics.DrawString(base.Text, Font, foreBrush, new RectangleF(0, 0, this.Width, this.Height), StringFormat.GenericDefault);
				}
			}
		}
	}

	protected override void OnForeColorChanged(EventArgs e)
	{
		if (label != null)
		{
			label.ForeColor = ForeColor;
		}
		base.OnForeColorChanged(e);
	}

	protected override void OnFontChanged(EventArgs e)
	{
		if (label != null)
		{
			label.Font = Font;
		}
		base.OnFontChanged(e);
	}
	#endregion


	#region Fields...
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TextPanel panel = null;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Label label = null;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool usesPanel = false;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool printRequested = false;
	#endregion

}
