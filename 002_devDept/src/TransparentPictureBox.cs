using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
#pragma warning disable 108

/// <summary>
/// Internal use only.
/// </summary>
[Serializable()]
internal sealed class TransparentPictureBox : PictureBox
{

		/// <summary>
		/// Initializes a new instance of the <see cref="TransparentPictureBox"/> class.
		/// </summary>
    public TransparentPictureBox() : base()
		{
			// UserPaint with AllPaintingInWmPaint routes all drawing through the overridden paint
			// methods, and double buffering avoids flicker while the background is redrawn.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | 
        ControlStyles.OptimizedDoubleBuffer , true);
      // The image must not be tiled or stretched, because the paint code picks its own source
      // rectangle.
      this.BackgroundImageLayout = ImageLayout.None;
		}

    /// <summary>
    /// Determines whether the background image is drawn at this control's position relative to the containing form.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Category("Appearence")]
    public bool AlignBackgroundToForm { get { return _alignBackgroundToForm; } set { _alignBackgroundToForm = value; this.Invalidate(); } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _alignBackgroundToForm;

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
      // Control offsets are summed up to the first Form, so the piece of the image behind this
      // control lines up with the form. For example, Left 10 inside a panel at 20 gives x = 30. If
      // no Form is found, the sum runs to the top-level parent.
      if (this.BackgroundImage != null && _alignBackgroundToForm)
			{
				int offsetX = this.Left;
				int offsetY = this.Top;
				for (Control control = this.Parent; control != null && !(control is Form); control = control.Parent)
				{
					offsetX += control.Left;
					offsetY += control.Top;
				}
				// The source rectangle is the control's size at that offset, drawn at the origin.
				pevent.Graphics.DrawImage(this.BackgroundImage, 0, 0, new System.Drawing.Rectangle(offsetX, offsetY, this.Width, this.Height), GraphicsUnit.Pixel);
				return;
			}
			base.OnPaintBackground(pevent);
		}
    
}
