/*
 * Windows Forms panel that fakes transparency while painting its background. With
 * TransparentBackground on and an image set, it draws the image slice found at its accumulated
 * position. With PaintParentBackground on, it has a TransparentPanel or ViewControl parent paint
 * its own background shifted by this panel's location; otherwise it paints normally.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

[Serializable]
internal class TransparentPanel : Panel
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool transparentBackground;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool paintParentBackground;
	public TransparentPanel()
	{
		// Skipping separate erase messages and double buffering make background and content appear
		// in one step.
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		BackgroundImageLayout = ImageLayout.None;
	}
	[Category("Appearance")]
	[DefaultValue(false)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool TransparentBackground
	{
		get
		{
			return transparentBackground;
		}
		set
		{
			transparentBackground = value;
			Invalidate();
		}
	}
	[DefaultValue(false)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool PaintParentBackground
	{
		get
		{
			return paintParentBackground;
		}
		set
		{
			paintParentBackground = value;
			Invalidate(true);
		}
	}
	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		// On runtimes older than major version 2, parent painting is replaced by a transparent
		// BackColor.
		if( paintParentBackground && Environment.Version.Major < 2 )
		{
			BackColor = Color.Transparent;
			paintParentBackground = false;
		}
	}
	protected override void OnPaintBackground(PaintEventArgs e)
	{
		if( BackgroundImage != null && transparentBackground )
		{
			var left = Left;
			var top = Top;
			// Example: a panel at (10,5) inside a panel at (20,30) on a form samples the image
			// from (30,35).
			for( Control parent = Parent; parent != null && !(parent is Form); parent = parent.Parent )
			{
				left += parent.Left;
				top += parent.Top;
			}
			e.Graphics.DrawImage(BackgroundImage, 0, 0, new Rectangle(left, top, Width, Height), GraphicsUnit.Pixel);
		}
		else if( paintParentBackground )
		{
			if( Parent is TransparentPanel )
				((TransparentPanel) Parent).PaintChildBackground(e, this);
			else if( Parent is ViewControl )
			{
				var graphicsState = e.Graphics.Save();
				e.Graphics.TranslateTransform(-Left, -Top);
				((ViewControl) Parent).PaintBackdrop(e);
				e.Graphics.Restore(graphicsState);
			}
			else
				base.OnPaintBackground(e);
		}
		else
			base.OnPaintBackground(e);
	}
	public void PaintChildBackground(PaintEventArgs e, Control child)
	{
		var graphicsState = e.Graphics.Save();
		// Shifting by the child's offset draws this panel's area beneath the child at the child's
		// origin, and the saved state is restored afterwards.
		e.Graphics.TranslateTransform(-child.Left, -child.Top);
		OnPaintBackground(e);
		OnPaint(e);
		e.Graphics.Restore(graphicsState);
	}
}
