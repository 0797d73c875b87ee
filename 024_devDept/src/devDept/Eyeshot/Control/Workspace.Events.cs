/*
 * Paints the workspace control through WinForms painting. OnPaint(PaintEventArgs) picks one of
 * three outputs: the error panel, the cached MosaicBitmap (in design mode or while the design
 * scene is dirty), or a full render through the parameterless OnPaint. The full render also counts
 * frames to keep the fps value current. Exceptions thrown while rendering go to SetPaintError and
 * to the handlers of ErrorOccurred, which are kept in ErrorHandler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#region NAMESPACES
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
#endregion

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		/// <summary>
		/// Occurs when an error happens during the drawing.
		/// </summary>
		[Category("Workspace"), Description("Occurs when an error happens during the drawing.")]
		public event ErrorEventHandler ErrorOccurred
		{
			// Subscribers are kept in the ErrorHandler delegate, which the parameterless OnPaint
			// invokes when drawing throws.
			add { ErrorHandler += value; }
			remove { ErrorHandler -= value; }
		}

		/// <inheritdoc />
		protected override void OnPaint(PaintEventArgs e)
		{
			// With a pending repaint only the error panel is drawn, and the method returns before
			// base.OnPaint, so Paint event handlers are not raised for this frame.
			if (HasPendingRepaint())
			{
				DrawErrorPanel(e.Graphics);
				return;
			}

			if (IsDesignMode())
			{
				// The design-time bitmap is built lazily on the first paint, and only once a
				// render context exists; until then the design surface shows nothing.
				if (MosaicBitmap == null && renderContext != null)
					UpdateDesignModeScene();

				if (MosaicBitmap != null)
					e.Graphics.DrawImage(MosaicBitmap, 0, 0);
			}
			else if (IsDesignSceneDirty())
			{
				// While the design scene is dirty, the last cached bitmap is shown instead of
				// rendering a new frame.
				if (MosaicBitmap != null)
					e.Graphics.DrawImage(MosaicBitmap, 0, 0);
			}
			else
				OnPaint();

			// Called after the scene is drawn, so Paint subscribers draw on top of it.
			base.OnPaint(e);
		}

		/// <inheritdoc />
		protected private void DrawErrorPanel(System.Drawing.Graphics graphics)
		{
			// The panel has a full gray background, a colored 27-pixel header with a white bold
			// title, and the message body from y = 32 with a 2-pixel side margin.
			// IsSelectionPending selects the blue evaluation variant; otherwise it shows the red
			// variant with StatusText.
			string systemText;
			string commercialText;
			Color color;

			// Determines the message to show
			if (IsSelectionPending)
			{
				systemText = "Evaluation version\r\n";
				commercialText = LicenseStrings.EvaluationMessage;
				color = Color.FromArgb(0, 0, 200); // Dark blue for evaluation
			}
			else
			{
				systemText = "Unable to run\r\n";
				commercialText = StatusText;
				color = Color.FromArgb(200, 0, 0); // Dark red for error
			}

			graphics.FillRectangle(new SolidBrush(Color.LightGray), 0, 0, GetWidth(), GetHeight());
			using (Font boldFont = new Font("Arial", 14, FontStyle.Bold))
			{
				graphics.FillRectangle(new SolidBrush(color), 0, 0, GetWidth(), 27);
				using (Brush brush = new SolidBrush(Color.White))
					graphics.DrawString(systemText, boldFont, brush, new RectangleF(1, 1, GetWidth(), 27));
			}

			// Informatino message box
			using (Font regularFont = new Font("Arial", 9))
			{
				using (Brush brush = new SolidBrush(Color.Black))
					graphics.DrawString(commercialText, regularFont, brush, new RectangleF(2, 32, GetWidth() - 4, GetHeight() - 30), StringFormat.GenericDefault);
				DrawBorderAndCorners(graphics);
			}

			// Flush asks GDI+ to carry out the queued drawing before the method returns.
			graphics.Flush();
		}

		/// <summary>
		/// Called when the control is repainted.
		/// </summary>
		protected override void OnPaint()
		{
            // A gap of more than 1.5 s since the last restart, such as after the control sat idle,
            // discards the stale frame count, so the next fps value covers only recent frames.
            if (FrameStopwatch.ElapsedMilliseconds > 1500)
			{
				BackgroundJobCount = 0;
				FrameStopwatch.Restart();
			}

			try
			{
                // A negative BackgroundProgressValue passes a null viewport; otherwise the value
                // is used as an index into Viewports.
                var viewport = BackgroundProgressValue >= 0 ? Viewports[BackgroundProgressValue] : null;
				DrawSceneInternal(viewport, 1.0f, GetLineWeightScale(), RectangleF.Empty, true, true, false, false, false, null, false);

				RecoverFromGlError();
			}
			catch (Exception ex)
			{
				// The exception text is recorded for the paint error state before subscribers are
				// told, together with the graphics data the render context flagged.
				SetPaintError(ex.ToString());
				ErrorHandler?.Invoke(this, new ErrorOccurredEventArgs(ex.ToString(), ex.StackTrace, renderContext.GraphicsDataWithError));
			}

			// Counted whether or not the frame succeeded.
			BackgroundJobCount++;

			if (FrameStopwatch.ElapsedMilliseconds > 1000)		// Update FPS counter every second
			{
				FrameStopwatch.Stop();

				// Frames divided by elapsed seconds: for example, 45 frames counted over 1,200 ms
				// give 45 / 1.2 = 37.5 fps.
				fps = (float)BackgroundJobCount / (FrameStopwatch.ElapsedMilliseconds / 1000f);

				BackgroundJobCount = 0;
				FrameStopwatch.Restart();
			}
		}

		private
			static void DrawFpsBar(PaintEventArgs e, int barTop, int value, int maxValue, int barLeft, int barWidth)
		{
			// The bar's fill width is barWidth*value/maxValue in integer arithmetic, so maxValue must be
			// nonzero. For example, 60*30/60 gives 30 pixels.
			e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(140, Color.White)), barLeft + 1, barTop + 1 + 1, barWidth + 2, 11);
			// The gradient runs from barLeft + 1 to barLeft + 2 * barWidth, so a full bar, which
			// ends near barLeft + barWidth, only shows about the first half of the
			// green-to-light-green ramp.
			e.Graphics.FillRectangle(new LinearGradientBrush(
					new System.Drawing.Point(barLeft + 1, 0), new System.Drawing.Point(barLeft + barWidth * 2, 0),
					Color.FromArgb(220, Color.Green), Color.FromArgb(220, Color.LawnGreen)),
				barLeft + 1 + 1, barTop + 1 + 2, barWidth * value / maxValue, 9);
			// GDI+ DrawRectangle covers width + 1 by height + 1 pixels, so the width minus 1 and
			// height 8 make the outline match the fill rectangle.
			e.Graphics.DrawRectangle(new Pen(Color.FromArgb(240, Color.Green)),
				barLeft + 1 + 1, barTop + 1 + 2, barWidth * value / maxValue - 1, 8);
		}
	}
#pragma warning restore 1591
}
