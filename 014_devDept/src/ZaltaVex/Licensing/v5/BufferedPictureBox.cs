/*
 * A double-buffered picture box with the same option as BufferedPanel: drawing its background
 * image offset by its position within the form, so the image lines up with surrounding controls.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using System;
namespace ZaltaVex.Licensing.v5
{
	[System.Serializable()]
	internal sealed class BufferedPictureBox : System.Windows.Forms.PictureBox
	{
		public BufferedPictureBox()
		{
			// UserPaint makes the control paint itself, so the buffered OnPaintBackground override
			// below is used.
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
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

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
			// Offsets accumulate through every ancestor below the Form, as in BufferedPanel, and
			// that region of the image is drawn at the control's origin.
			if (this.BackgroundImage != null && _offsetBackgroundImage) {
				int x = this.Left;
				int y = this.Top;

				for (Control c = this.Parent; c != null && !(c is Form); c = c.Parent) {
					x += c.Left;
					y += c.Top;
				}

				e.Graphics.DrawImage(this.BackgroundImage, 0, 0, new System.Drawing.Rectangle(x, y, this.Width, this.Height), GraphicsUnit.Pixel);
			}
			else {
				base.OnPaintBackground(e);
			}
		}
	}
}
