/*
 * A WinForms control that lays a source bitmap over a target and lowers the source's alpha on a
 * timer until only the target shows. Fade stores both bitmaps, sets the step and interval, and
 * starts the timer. Each tick lowers fadeRatio and repaints, and OnPaint composes the frame in an
 * offscreen bitmap. Once the ratio falls below 0, StopFade stops the timer, disposes the bitmaps,
 * and either hides the control and raises the completed event or leaves it showing. Fade and
 * StopFade forward themselves to the UI thread through BeginInvoke. Bitmaps handed to Fade become
 * the control's to dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Represents a control that crossfades from a source image to a target image.
/// </summary>
internal sealed class CrossfadeView : Control
{
	/// <summary>
	/// Read by StopFade to decide whether to hide; reset to false after each stop.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool keepVisible;

	/// <summary>
	/// Handle from TemporaryThreadPriority; StopFade disposes it.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private IDisposable cancellableOperation;

	/// <summary>
	/// Backing delegate, changed only through AddCompletedListener and RemoveCompletedListener.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private EventHandler FadeCompleted;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private Bitmap sourceBitmap;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private Bitmap targetBitmap;

	/// <summary>
	/// Alpha applied to the source bitmap: 1 when a fade starts, lowered by fadeStep on each tick.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private float fadeRatio;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private float fadeStep;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private System.Windows.Forms.Timer tmrAnimation;

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private ColorMatrix colorMatrix;

	/// <summary>
	/// Identity color matrix; OnPaint overwrites entry [3,3], the alpha scale, with fadeRatio
	/// before each draw.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private float[][] colorAttributes = 
	{
		new float[]{1, 0, 0, 0, 0}, 
		new float[]{0, 1, 0, 0, 0}, 
		new float[]{0, 0, 1, 0, 0}, 
		new float[]{0, 0, 0, 1, 0}, 
		new float[]{0, 0, 0, 0, 1}
	};

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private ImageAttributes imageAttributes;

	/// <summary>
	/// Destination area for both bitmaps, sized to the source bitmap.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private Rectangle backRect;

	/// <summary>
	/// Offscreen 24bpp frame sized to the control, reused across paints and dropped on resize.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private Bitmap doubleBufferBmp;

	/// <summary>
	/// Initializes a new instance of the CrossfadeView class.
	/// </summary>
	public CrossfadeView()
	{
		Visible = false;
		// The control paints its whole area itself in OnPaint, with no separate background erase.
		SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
		tmrAnimation = new System.Windows.Forms.Timer();
		tmrAnimation.Tick += tmrAnimation_Tick;
		colorMatrix = new ColorMatrix(colorAttributes);
		imageAttributes = new ImageAttributes();
	}

	/// <summary>
	/// Delegates are immutable, so the combined delegate is swapped in with CompareExchange; if
	/// another thread changed the field in between, the loop retries with the newer value.
	/// </summary>
	public void AddCompletedListener(EventHandler value)
	{
		EventHandler current = FadeCompleted;
		EventHandler previous;

		do
		{
			previous = current;
			EventHandler updated = (EventHandler) Delegate.Combine(previous, value);
			current = Interlocked.CompareExchange<EventHandler>(ref FadeCompleted, updated, previous);
		}
		while (current != previous);
	}
	public void RemoveCompletedListener(EventHandler value)
	{
		EventHandler current = FadeCompleted;
		EventHandler previous;
		do
		{
			previous = current;
			EventHandler updated = (EventHandler) Delegate.Remove(previous, value);
			current = Interlocked.CompareExchange<EventHandler>(ref FadeCompleted, updated, previous);
		}
		while (current != previous);
	}

	void OnFadeCompleted(EventArgs e)
	{
		if (FadeCompleted != null)
		{
			FadeCompleted(this, e);
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Any bitmaps still held are disposed here, so callers must not use bitmaps they passed to
		// Fade after the control is disposed.
		base.Dispose(disposing);
		ClearBMPs();
		if (imageAttributes != null)
		{
			imageAttributes.Dispose();
			imageAttributes = null;
		}
		if (doubleBufferBmp != null)
		{
			doubleBufferBmp.Dispose();
			doubleBufferBmp = null;
		}
		tmrAnimation.Stop();
		tmrAnimation.Dispose();
	}

	private void ClearBMPs()
	{
		if (sourceBitmap != null)
		{
			sourceBitmap.Dispose();
		}
		if (targetBitmap != null)
		{
			targetBitmap.Dispose();
		}
		sourceBitmap = null;
		targetBitmap = null;
	}

	public bool IsFading()
	{
		// False for a fade with a null target, since no timer is started then.
		return tmrAnimation.Enabled;
	}

	/// <param name="sourceBitmap">
	/// Source (begin) image; null not allowed.
	/// </param>
	/// <param name="targetBitmap">
	/// Target (final) image (can be null => faded to Control's Background color).
	/// </param>
	/// <param name="fadeTimeMs">
	/// Duration (in milliseconds) for the overall fading process.
	/// </param>
	/// <param name="keepVisible">
	/// Specifies whether the control will remain visible after
	/// the fade is completed or it will be hidden automatically.
	/// </param>
	public void Fade(Bitmap sourceBitmap, Bitmap targetBitmap, int fadeTimeMs, bool keepVisible)
	{
		CallerGuard.ThrowIfNull(sourceBitmap, StringResolver.Lookup(966144383));
		if (InvokeRequired)
		{
			// The call is marshalled to the UI thread with all four arguments, keepVisible included.
			BeginInvoke(new MethodInvoker(() => Fade(sourceBitmap, targetBitmap, fadeTimeMs, keepVisible)));
			return;
		}

		// An old bitmap is disposed only if neither new argument reuses it. After Fade(a, b), a
		// call to Fade(b, c) disposes a and keeps b, which is now the source.
		if (this.sourceBitmap != null && !ReferenceEquals(sourceBitmap, this.sourceBitmap) && !ReferenceEquals(targetBitmap, this.sourceBitmap))
		{
			this.sourceBitmap.Dispose();
		}
		if (this.targetBitmap != null && !ReferenceEquals(this.targetBitmap, targetBitmap) && !ReferenceEquals(this.targetBitmap, sourceBitmap))
		{
			this.targetBitmap.Dispose();
		}
		this.sourceBitmap = sourceBitmap;
		this.targetBitmap = targetBitmap;

		fadeRatio = 1;

		// With a null target no timer runs: OnPaint shows the source unchanged until StopFade is
		// called.
		if (this.targetBitmap != null)
		{
			cancellableOperation = CompatibilityHelper.TemporaryThreadPriority(ThreadPriority.Highest);
			backRect = new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height);
			// Aims for 50 ticks, each lowering the ratio by 0.02; 1000 ms gives a 20 ms interval.
			// For 100 ms the period is 2, so the interval is 5 ms with step 0.05. For 0 ms the
			// step is infinite, and the first tick ends the fade.
			int period = fadeTimeMs / 50;
			if (period <= 2)
			{
				// the mathematical limit; even granted that, very little fading will be performed
				tmrAnimation.Interval = 5;
				fadeStep = 5F / fadeTimeMs;
			}
			else 
			{
				fadeStep = 1F / 50;
				tmrAnimation.Interval = period;
			}
			tmrAnimation.Start();
		}
		else if (this.sourceBitmap == null) // nothing more to do
		{
			Hide();
			OnFadeCompleted(EventArgs.Empty);
		}
		// Stored after the timer starts; this is harmless because a WinForms timer ticks through
		// the UI message loop, which cannot run before this method returns.
		this.keepVisible = keepVisible;

		// first repaint, then show (to avoid flickering between back surface and the faded image)
		Invalidate();
		Show();
		BringToFront();
	}

	public void Fade(Bitmap sourceBitmap, Bitmap targetBitmap, int fadeTimeMs)
	{
		Fade(sourceBitmap, targetBitmap, fadeTimeMs, false);
	}

	public void StopFade()
	{
		if (InvokeRequired)
		{
			BeginInvoke(new MethodInvoker(StopFade));
			return;
		}

		if (cancellableOperation != null)
		{
			// Ends the raised thread priority first, then stops ticks, then releases the bitmaps,
			// and only then hides and notifies.
			cancellableOperation.Dispose();
			cancellableOperation = null;
		}

		tmrAnimation.Stop();
		ClearBMPs();

		if (!this.keepVisible)
		{
			Hide();
			OnFadeCompleted(EventArgs.Empty);
		}

		this.keepVisible = false;
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		if (sourceBitmap != null)
		{
			if (targetBitmap == null)
			{
				e.Graphics.DrawImage(sourceBitmap, 0, 0);
				return;
			}
			if (doubleBufferBmp == null)
			{
				// Built lazily at the control's current size; OnResize drops it, so the next paint
				// rebuilds it at the new size.
				doubleBufferBmp = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
			}
			using (Graphics g = Graphics.FromImage(doubleBufferBmp))
			{
				// The target is drawn fully, then the source on top with alpha fadeRatio; at 0.3
				// the frame is 30% source and 70% target.
				g.DrawImage(targetBitmap, backRect, 0, 0, targetBitmap.Width, targetBitmap.Height, GraphicsUnit.Pixel);
				colorMatrix[3, 3] = fadeRatio;
				imageAttributes.ClearColorMatrix();
				imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				g.DrawImage(sourceBitmap, backRect, 0, 0, targetBitmap.Width, targetBitmap.Height, GraphicsUnit.Pixel, imageAttributes);
			}
			e.Graphics.DrawImage(doubleBufferBmp, 0, 0);
		}
		else if (doubleBufferBmp != null)
		{
			// After StopFade has cleared the bitmaps, the last composed frame is still shown from
			// the buffer.
			e.Graphics.DrawImage(doubleBufferBmp, 0, 0);
		}
		else
		{
			base.OnPaint(e);
		}
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		if (doubleBufferBmp != null)
		{
			doubleBufferBmp.Dispose();
		}
		doubleBufferBmp = null;
	}

	private void tmrAnimation_Tick(object sender, EventArgs e)
	{
		if (InvokeRequired)
		{
			BeginInvoke(new EventHandler(tmrAnimation_Tick), new[] { sender, e });
			return;
		}

		// A ratio that lands on exactly 0 neither repaints nor stops. With step 0.25 the ratio
		// runs 0.75, 0.5, 0.25, 0, and the fade ends only at -0.25.
		fadeRatio -= fadeStep;
		if (fadeRatio > 0)
		{
			Invalidate(false);
		}
		else if (fadeRatio < 0)
		{
			StopFade();
		}
	}
}
