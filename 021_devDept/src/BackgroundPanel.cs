using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Linq;
using devDept.Graphics.Shaders;

[Serializable()]
internal class BackgroundPanel : Panel
{
#region Private

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool useFormBackground = false;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool transparent = false;


#endregion

	public BackgroundPanel()
			: base()
	{
		// Double buffering with all painting in WM_PAINT stops flicker when the parent's
		// background is redrawn here.
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		// Layout None keeps the image unscaled at the origin, which the pixel offsets in
		// OnPaintBackground rely on.
		this.BackgroundImageLayout = ImageLayout.None;
	}

	[DefaultValue(false)]
	[Category("Appearance")]
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public bool UseFormBackground {
		get {
			return useFormBackground;
		}
		set {
			useFormBackground = value;
			Invalidate();
		}
	}

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	[DefaultValue(false)]
	public bool Transparent {
		get {
			return transparent;
		}
		set {
			transparent = value;
			// Invalidate(true) also repaints child controls, since they may draw through this
			// panel.
			Invalidate(true);
		}
	}

	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		// Environment.Version.Major is below 2 only on .NET 1.x runtimes, so on current runtimes
		// this branch never runs and transparency is handled in OnPaintBackground.
		if (transparent && Environment.Version.Major < 2) {
			// Avoid drawing background twice (as it happens in .NET 1.x)
			this.BackColor = Color.Transparent;
			// Cleared so OnPaintBackground does not repaint the parent on top of the transparent
			// BackColor.
			transparent = false;
		}
	}

	protected override void OnPaintBackground(PaintEventArgs a)
	{
		// Form background mode wins over Transparent when both are set and an image exists; with
		// no image it falls through to the transparency path.
		if ((this.BackgroundImage != null) && useFormBackground) {
			int x = this.Left;
			int y = this.Top;
			var container = this.Parent;
			// Find parent Form.
			while ((container != null) && !(container is Form)) {
				// Each intermediate container adds its offset relative to its own parent, e.g.
				// panel at (10,5) inside a group at (20,30) reads from (30,35) of the image.
				x += container.Left;
				y += container.Top;
				container = container.Parent;
			}

			// Source rectangle is this panel's offset within the form, so the shared form image
			// lines up across nested panels. The offset sums Left/Top of each container up to the
			// form; the form's own position is not added.
			a.Graphics.DrawImage(this.BackgroundImage, 0, 0, new Rectangle(x, y, this.Width, this.Height), GraphicsUnit.Pixel);
		}
		else if (transparent) {
			if (this.Parent is BackgroundPanel) {
				((BackgroundPanel)this.Parent).PaintBackgroundFor(a, this);
			}
			else if (this.Parent is ThemedUserControl) {
				var gs = a.Graphics.Save();
				// Shift by this panel's position so the parent's content, drawn in parent
				// coordinates, lands under this panel's client origin.
				a.Graphics.TranslateTransform(-this.Left, -this.Top);
				((ThemedUserControl)this.Parent).PaintContent(a);
				// Restore the saved state so the translation does not leak into this panel's own
				// OnPaint.
				a.Graphics.Restore(gs);
			}
			else {
				base.OnPaintBackground(a);
			}
		}
		else {
			base.OnPaintBackground(a);
		}
	}

	/// <summary>
	/// Draws this panel's background and content into another child's graphics, offset by that
	/// child's position, so a transparent child shows what lies beneath it. Callers pass a direct
	/// child; the offset uses only b.Left/b.Top.
	/// </summary>
	public void PaintBackgroundFor(PaintEventArgs a, Control b)
	{
		var gs = a.Graphics.Save();
		a.Graphics.TranslateTransform(-b.Left, -b.Top);
		// Background first, then content, matching normal paint order; swapping them would cover
		// the content.
		OnPaintBackground(a);
		OnPaint(a);
		a.Graphics.Restore(gs);
	}
}
