/*
 * A panel that paints as its background either the matching slice of a shared background image or
 * its parent's own background, so that nested panels look see-through.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

[Serializable]
internal class TransparentPanel : Panel
{
	bool absoluteImage;
	bool paintParentBackground;

	public TransparentPanel()
	{
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);	

		BackgroundImageLayout = ImageLayout.None;		
	}

	public bool GetAbsoluteImage()
	{
		return absoluteImage;
	}

	public void SetAbsoluteImage(bool value)
	{
		absoluteImage = value;

		Invalidate();
	}

	public bool GetPaintParentBackground()
	{
		return paintParentBackground;
	}

	public void SetPaintParentBackground(bool value)
	{
		paintParentBackground = value;

		Invalidate(true);
	}

	//  IMPORTANT: .Net 1.0 do not support Transparent color for controls with parent alpha != 255
	override protected void OnCreateControl()
	{
		// On runtimes before version 2 the panel falls back to the Transparent back color and
		// turns off parent painting, so OnPaintBackground takes the default path.
		base.OnCreateControl ();

		if((paintParentBackground) && (Environment.Version.Major < 2))
		{
			BackColor = Color.Transparent;
			paintParentBackground = false;
		}
	}

	override protected void OnPaintBackground( PaintEventArgs e )
	{
		if((BackgroundImage != null) && (absoluteImage))
		{
			int cx = Left;
			int cy = Top;
			// Sums the offsets of every ancestor below the form, giving the panel's position in
			// form client coordinates; a panel at (10, 5) inside a container at (20, 30) reads the
			// image from (30, 35).
			for(Control parent = Parent; (parent != null) && !(parent is Form); parent = parent.Parent)
			{
				cx += parent.Left;
				cy += parent.Top;
			}

			e.Graphics.DrawImage(BackgroundImage, 0, 0, new Rectangle(cx, cy, Width, Height), GraphicsUnit.Pixel);
		}
		else if(paintParentBackground)
		{
			if(Parent is TransparentPanel)
				((TransparentPanel)Parent).PaintChild(e, this);
			else if(Parent is BasePanel)
			{
				System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
				e.Graphics.TranslateTransform(-this.Left, -this.Top);
				((BasePanel)Parent).div(e);
				e.Graphics.Restore(state);
			}
			else
				base.OnPaintBackground (e);    // just do default 
		}
		else
		{
			base.OnPaintBackground (e);    // just do default 
		}
	}

	public void PaintChild(PaintEventArgs e, Control child)
	{
		System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
		// Shifting by the child's negative offset makes this panel paint at the child's origin;
		// Save and Restore undo the shift afterwards.
		e.Graphics.TranslateTransform(-child.Left, -child.Top);
		this.OnPaintBackground (e);
		this.OnPaint (e);
		e.Graphics.Restore(state);
	}
}
