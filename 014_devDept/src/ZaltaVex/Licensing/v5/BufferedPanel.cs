/*
 * A double-buffered panel that can draw its background image offset by its position within the
 * form, so nested panels showing one image line up. It can also paint a substitute background by
 * asking a parent BufferedPanel or Viewport to draw into its area. PaintBackground is the hook
 * such child panels call on their parent.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using System;
namespace ZaltaVex.Licensing.v5
{
	[System.Serializable()]
	internal class BufferedPanel : System.Windows.Forms.Panel
	{
		public BufferedPanel()
		{
			// All painting happens in WM_PAINT into an off-screen buffer, which avoids flicker;
			// the layout None draws the image unscaled from the corner.
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
		}

		private bool _offsetBackgroundImage = false;
		public bool GetOffsetBackgroundImage() {
			return _offsetBackgroundImage;
		}

		public void SetOffsetBackgroundImage(bool value) {
			_offsetBackgroundImage = value;
			Invalidate();
		}

		private bool _paintFakeBackground = false;
		public bool GetPaintFakeBackground() {
			return _paintFakeBackground;
		}
		public void SetPaintFakeBackground(bool value) {
			_paintFakeBackground = value;
			Invalidate(true);
		}

		protected override void OnCreateControl() {
			base.OnCreateControl();

			// On a runtime older than version 2 the substitute background is turned off and plain
			// transparency is used instead.
			if (_paintFakeBackground && Environment.Version.Major < 2) {
				this.BackColor = Color.Transparent;
				_paintFakeBackground = false;
			}
		}
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
			if (this.BackgroundImage != null && _offsetBackgroundImage) {
				// Sums Left and Top of the panel and of every ancestor below the Form. Example: a
				// panel at (10,5) inside a group at (20,30) takes the image region starting at
				// (30,35).
				int x = this.Left;
				int y = this.Top;

				for (Control c = this.Parent; c != null && !(c is Form); c = c.Parent) {
					x += c.Left;
					y += c.Top;
				}

				e.Graphics.DrawImage(this.BackgroundImage, 0, 0, new System.Drawing.Rectangle(x, y, this.Width, this.Height), GraphicsUnit.Pixel);
			}
			else if (_paintFakeBackground) {
				// A parent panel paints its own background and content, shifted so the part behind
				// this child lands at the origin.
				if (this.Parent is BufferedPanel) {
					((BufferedPanel)this.Parent).PaintBackground(e, this);
				}
				else if (this.Parent is Viewport) {
					GraphicsState state = e.Graphics.Save();
					// Shifting by the child's position makes the parent's coordinates line up with
					// this panel's client area.
					e.Graphics.TranslateTransform(-this.Left, -this.Top);
					((Viewport)this.Parent).RenderBackground(e);
					e.Graphics.Restore(state);
				}
				else {
					base.OnPaintBackground(e);
				}
			}
			else {
				base.OnPaintBackground(e);
			}
		}

		/// <summary>
		/// Translates by the caller's position, paints background then foreground, and restores the
		/// graphics state so the caller's transform is unchanged.
		/// </summary>
		public void PaintBackground(System.Windows.Forms.PaintEventArgs e, Control source) {
			GraphicsState state = e.Graphics.Save();
			e.Graphics.TranslateTransform(-source.Left, -source.Top);
			this.OnPaintBackground(e);
			this.OnPaint(e);
			e.Graphics.Restore(state);
		}
	}
}
