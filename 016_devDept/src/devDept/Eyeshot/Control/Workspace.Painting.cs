/*
 * Paints the workspace control and keeps its on-screen text and font resources in step. Font
 * property changes all lead to RefreshUserInterface, which drops the cached GDI font and
 * recompiles UI elements. The Resolve methods pick a locally set value, then the owner window's
 * value, then the property's effective value. HandlePaint sends a paint to the GDI+ message panel
 * in DrawSoftware, to a design-time ScreenCapture bitmap, or to OnPaint, which renders, checks for
 * graphics errors and updates fps. Failures pass through ReportError and SetErrorFlag, which
 * disable the control and notify the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using devDept.Diagnostic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// The workspace control has two main roles: it provides the ability to visualize the objects on the workspace and it lets the user interact with the entities in the workspace.
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, devDept.Eyeshot.IWorkspace, devDept.Eyeshot.IWorkspaceInternal, devDept.ISupportWorkManager
    {
		#region Methods

		/// <summary>
		/// Builds the left texture mosaic.
		/// </summary>
		internal void BuildMosaicTexture(RenderContextBase renderContext, System.Drawing.Font font, nint handle)
        {			
			// The previous mosaic is disposed before it is replaced, so a rebuild (for example
			// after a font change) releases the old texture; mosaicLeft is null only before the
			// first build.
			if (mosaicLeft != null)
                mosaicLeft.Dispose();
										
			// The text is drawn gray on an empty background and flipped vertically, the same flip
			// RenderOffscreenScene applies to ScreenCapture; the using block disposes the bitmap
			// once the mosaic has been constructed from it.
			using (var bmpFrames = RenderTextImage(ResourceStrings.GetString(-582271), font, Color.Gray, Color.Empty, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0))
            {
				// A 1×1 mosaic with a single frame.
				mosaicLeft = new TextureMosaic(renderContext, 1, 1, new System.Drawing.Bitmap[] { bmpFrames });
                
                Logger.Instance.Trace(InstanceId, "FPS mosaic updated");
            }			
        }

        /// <summary>
        /// Builds the texture mosaic of the license string.
        /// </summary>
        internal void BuildLicenseTexture(RenderContextBase renderContext, System.Drawing.Font font, nint handle)
        { 
            // Uses the same dispose-then-replace pattern as BuildMosaicTexture, so mosaicRight
            // holds only the most recent text.
            if (mosaicRight != null)
                mosaicRight.Dispose();

            // DaysRemaining is read when the texture is built, so the displayed number changes
            // only on a rebuild; for example 30 gives "lic is valid for 30 days".
            using (Bitmap bmpFrames = RenderTextImage("lic is valid for " + LicenseManager.DaysRemaining + " days", font, Color.Gray, Color.Empty, handle, RotateFlipType.RotateNoneFlipY, true, false, default(Color), 0))
            {
                mosaicRight = new TextureMosaic(renderContext, 1, 1, new System.Drawing.Bitmap[] { bmpFrames });
                Logger.Instance.Trace(InstanceId, "Dynamic string mosaic updated");
            }
        }

        /// <summary>
        /// Compiles entityGraphics on the given context, passing the drawer's DrawArrowHead as the
        /// draw callback; the drawer is bound to the same context that performs the compile.
        /// </summary>
        internal virtual void CompileEntities(RenderContextBase r)
        {
            var drawer = new ArrowDrawer();
            drawer.Context = r;
            drawer.Context.Compile(entityGraphics, drawer.DrawArrowHead, null);
        }

        internal bool IsIdle()
        {
            // True only when no thumbnail capture is running, the control is not in design mode
            // and it lacks focus; any one of these makes it not idle.
            return !IsCapturingThumbnail && !IsDesignMode() && !hasFocus;
        }
        
		#endregion

		#region Properties

		/// <summary>
		/// Affects the font family of the fps string and of the UI elements (<see cref="ViewCubeIcon">ViewCubeIcon</see>, <see cref="CoordinateSystemIcon">coordinate system</see>, <see cref="Octagon3DWithLines">origin symbol</see>, <see cref="DevDept.Eyeshot.Control.Viewport.Legends">Legends</see>).
		/// </summary>	
		[Description("Affects the font family of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
		public System.Windows.Media.FontFamily FontFamily
		{
			get { return (System.Windows.Media.FontFamily)GetValue(FontFamilyProperty); }
			// SetCurrentValue changes the effective value without discarding a binding or style
			// already set on the property, unlike SetValue.
			set { SetCurrentValue(FontFamilyProperty, value); }
		}

		private static void OnFontFamilyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// Static change callback: d is the Workspace whose property changed, and every font
			// property change takes this same refresh path.
			RefreshUserInterface((Workspace)d);
        }
        
        /// <summary>
        /// Gets the actual font family to use for On Screen Display, 
        /// based on the hierarchy FontFamily->UserControl->Control
        /// </summary>
        /// <returns>System.Windows.Media.FontFamily instance</returns>
        internal System.Windows.Media.FontFamily ResolveFontFamily()
        {
            // FontFamily is the only Resolve method that also checks for a binding and for null: a
            // non-null bound value wins first, then a non-null local value.
            if (GetBindingExpression(Workspace.FontFamilyProperty) != null)
            {
                if (FontFamily != null)
                    return FontFamily;
            }
            else if (ReadLocalValue(Workspace.FontFamilyProperty) != DependencyProperty.UnsetValue)
            {
                // Reached when there is no binding but a local value was set.
                if (FontFamily != null)
                    return FontFamily;
            }

            // A null FontFamily from either branch above also falls through to here, so the owner
            // window's family replaces it.
            if (OwnerWindow != null)
                return OwnerWindow.FontFamily;

            // Without an owner window, the dependency property's effective value is returned,
            // which may be its default.
            return FontFamily; //default
        }

        /// <summary>
        /// Affects the font style of the fps string and of the UI elements (<see cref="ViewCubeIcon">ViewCubeIcon</see>, <see cref="CoordinateSystemIcon">coordinate system</see>, <see cref="Octagon3DWithLines">origin symbol</see>, <see cref="DevDept.Eyeshot.Control.Viewport.Legends">Legends</see>).
        /// </summary>	
        [Description("Affects the font style of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public System.Windows.FontStyle FontStyle
        {
            get { return (System.Windows.FontStyle)GetValue(FontStyleProperty); }
            set { SetCurrentValue(FontStyleProperty, value); }
        }

        private static void OnFontStyleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            RefreshUserInterface((Workspace)d);
        }

        /// <summary>
        /// Gets the actual font style to use for On Screen Display, 
        /// based on the hierarchy FontStyle->UserControl->Control
        /// </summary>
        /// <returns>System.Windows.FontStyle instance</returns>
        internal System.Windows.FontStyle ResolveFontStyle()
        {
            // Any value that is not UnsetValue in ReadLocalValue takes precedence over the owner
            // window; FontStyle is a struct, so no null check is needed.
            if (ReadLocalValue(Workspace.FontStyleProperty) != DependencyProperty.UnsetValue)
                return FontStyle;

            if (OwnerWindow != null)
                return OwnerWindow.FontStyle;

            // Reached only when nothing is set locally and there is no owner window.
            return FontStyle; //default
        }


        /// <summary>
        /// Affects the font weight of the fps string and of the UI elements (<see cref="ViewCubeIcon">ViewCubeIcon</see>, <see cref="CoordinateSystemIcon">coordinate system</see>, <see cref="Octagon3DWithLines">origin symbol</see>, <see cref="DevDept.Eyeshot.Control.Viewport.Legends">Legends</see>).
        /// </summary>	
        [Description("Affects the font weight of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public System.Windows.FontWeight FontWeight
        {
            get { return (System.Windows.FontWeight)GetValue(FontWeightProperty); }
            set { SetCurrentValue(FontWeightProperty, value); }
        }

        private static void OnFontWeightChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            RefreshUserInterface((Workspace)d);
        }

        /// <summary>
        /// Gets the actual font weight to use for On Screen Display, 
        /// based on the hierarchy FontWeight->UserControl->Control
        /// </summary>
        /// <returns>System.Windows.FontWeight instance</returns>
        internal System.Windows.FontWeight ResolveFontWeight()
        {
            // Same order as ResolveFontStyle: local value, then owner window, then the effective
            // value.
            if (ReadLocalValue(Workspace.FontWeightProperty) != DependencyProperty.UnsetValue)
                return FontWeight;

            if (OwnerWindow != null)
                return OwnerWindow.FontWeight;

            return FontWeight; //default
        }

        /// <summary>
        /// Affects the font size of the fps string and of the UI elements (<see cref="ViewCubeIcon">ViewCubeIcon</see>, <see cref="CoordinateSystemIcon">coordinate system</see>, <see cref="Octagon3DWithLines">origin symbol</see>, <see cref="DevDept.Eyeshot.Control.Viewport.Legends">Legends</see>).
        /// </summary>	
        [Description("Affects the font size of the fps string and of the UI elements (Viewcube, Coordinate System, Origin Symbol, Legends).")]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetCurrentValue(FontSizeProperty, value); }
        }

        private static void OnFontSizeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            RefreshUserInterface((Workspace)d);
        }

        /// <summary>
        /// Gets the actual font size to use for On Screen Display, 
        /// based on the hierarchy FontSize->UserControl->Control
        /// </summary>
        /// <returns>double</returns>
        internal double ResolveFontSize()
        {
            // Same order for the size: a locally set size wins over the owner window's size.
            if (ReadLocalValue(Workspace.FontSizeProperty) != DependencyProperty.UnsetValue)
                return FontSize;

            if (OwnerWindow != null)
                return OwnerWindow.FontSize;

            return FontSize; //default
        }

        #endregion

		/// <summary>
		/// Forces the immediate recompilation of user interface elements and redraws the UI
		/// when only certain WPF properties change.
		/// </summary>
		internal static void RefreshUserInterface(Workspace workspace)
		{
			// The cached GDI font is disposed and set to null, so no font built from the previous
			// settings stays in use.
			if (workspace.Font != null)
			{
				workspace.Font.Dispose();
				workspace.Font = null;
			}

			// In design mode only a repaint is requested and the render steps below are skipped.
			if (workspace.IsDesignMode())
			{
				workspace.Invalidate();
				return;
			}

			// The full refresh runs only when auto refresh is allowed and the window handle
			// exists; otherwise the font is dropped and nothing is redrawn now.
			if (workspace.ShouldAutoRefresh() && workspace.IsHandleCreated)
			{
				// The bounding box is updated only with a ready render context; viewport refresh
				// and UI recompilation then run in this order before the repaint request.
				if (workspace.IsRenderContextReady())
					workspace.UpdateBoundingBox();

				workspace.RefreshViewports(false);
				workspace.CompileUserInterfaceElements();
				workspace.Invalidate();
			}
		}

		#region Properties
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal bool AutoRefresh
		{
			// AutoRefresh is stored in isDragging; setting it true also calls Refresh at once.
			get { return isDragging; }
			set
			{
				isDragging = value;
				if (isDragging)
					Refresh(); //Just to force the serialization of the design-time scene.
			}
		}
		#endregion

		#region Data
		/// <summary>
		/// Gets whether an error occurred during the drawing.
		/// </summary>		
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ErrorInPaint
		{
			// Reads ControlInfo.errorInPaint, which SetErrorFlag sets (through ReportError) when
			// OnPaint catches an exception.
			get { return ControlInfo.errorInPaint; }
		}

		#endregion

		#region Events		

		/// <summary>
		/// Occurs when an error happens during the drawing.
		/// </summary>
		[Category("Workspace"), Description("Occurs when an error happens during the drawing.")]
		public event ErrorEventHandler ErrorOccurred
		{
			// Handlers are kept in errorHandler, which OnPaint invokes with the exception text,
			// its stack trace and the render context's GraphicsDataWithError.
			add { errorHandler += value; }
			remove { errorHandler -= value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles the Windows Forms paint event.
		/// </summary>		
        internal void HandlePaint(System.Windows.Forms.PaintEventArgs e)
        {
			// When WorkspaceIsDirect3D is true, this path draws only the GDI+ message panel from
			// DrawSoftware and returns.
			if (WorkspaceIsDirect3D())
			{
				DrawSoftware(e.Graphics);
				return;
			}

			// Design mode shows the last ScreenCapture bitmap produced by RenderOffscreenScene
			// rather than rendering; if there is none, nothing is drawn.
			if (IsDesignMode())
			{
				if (ScreenCapture != null)
					e.Graphics.DrawImage(ScreenCapture, 0, 0);
			}
            else if (AutoRefresh)
            {
                // With AutoRefresh on, a captured bitmap is preferred; without one, OnPaint runs
                // only when the native renderer flag is off.
                if (ScreenCapture != null)
                    e.Graphics.DrawImage(ScreenCapture, 0, 0);
				else if (!UsesNativeRendererFlag())
					OnPaint();
			}
            else
				OnPaint();
		}

		/// <summary>
		/// Draws a GDI+ message panel: a light gray background, then a 27-pixel colored bar with a
		/// bold white headline, then detail text below it. isPanning, set by EnterErrorState,
		/// selects the blue "rendering stopped" text; otherwise the red initialization text with
		/// StatusText as the detail.
		/// </summary>
		private protected override void DrawSoftware(Graphics g)
		{
			string msg;
			string msg2;
			Color errorColor;
			if (isPanning)
			{
				msg = "rendering stopped";
				msg2 = "this instance has been evicted from the remote rendering session.";
				errorColor = Color.FromArgb(0, 0, 200);
			}
			else
			{
				msg = "could not initialize the selected architecture";
				msg2 = StatusText;
				errorColor = Color.FromArgb(200, 0, 0);
			}

			g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.LightGray), 0, 0, GetWidth(), GetHeight());

			using (var rendererErrorFont = new System.Drawing.Font("Tahoma", 14, System.Drawing.FontStyle.Bold))
			{
				g.FillRectangle(new System.Drawing.SolidBrush(errorColor), 0, 0, GetWidth(), 27);
				using (var brush = new SolidBrush(Color.White))
					g.DrawString(msg, rendererErrorFont, brush, new RectangleF(1, 1, GetWidth(), 27));
			}

			using (var errorFont = new System.Drawing.Font("Tahoma", 9))
			{
				// The detail text box starts at (2, 32) and is 4 pixels narrower and 30 pixels
				// shorter than the control; in a 400×300 control it is 396×270.
				using(var brush = new SolidBrush(Color.Black))
					g.DrawString(msg2, errorFont, brush, new RectangleF(2, 32, GetWidth()-4, GetHeight()-30), StringFormat.GenericDefault);
				DrawCornerBorder(g);
			}
			// Flush makes pending GDI+ operations execute before returning.
			g.Flush();
		}

		private protected override void DrawNative()
		{
			// Native-renderer path: paints only while NeedsRedraw is set, and clears the flag only
			// when animationFrame is 0, so a nonzero animation frame repaints on every call.
			if (NeedsRedraw)
			{
				OnPaint();
				if (animationFrame == 0)
					NeedsRedraw = false;
			}
		}

		/// <summary>
		/// Draws the workspace.
		/// </summary>
		protected override void OnPaint()
        {
			// If more than 1.5 s have passed since the last restart, for example after an idle
			// period, the stale count is discarded so the next fps value reflects only recent
			// frames.
			if (frameStopwatch.ElapsedMilliseconds > 1500)
            {
                pendingRedraws = 0;
                frameStopwatch.Restart();
            }

            try
            {
				// A negative RedrawCount passes a null viewport; otherwise it indexes Viewports,
				// so a nonnegative value must be a valid index. CheckGraphicsError then turns a
				// pending OpenGL error into a fallback or an exception.
				RenderScene(RedrawCount >= 0 ? Viewports[RedrawCount] : null, 1.0f, Scale, RectangleF.Empty, true, true, false, false, false, null, false);

				CheckGraphicsError();
            }
            catch (Exception ex)
            {               
                // The exception is recorded through ReportError, which disables the control, then
                // forwarded to ErrorOccurred subscribers; it is not rethrown, so the frame is
                // still counted below.
                ReportError(ex.ToString());

                if (errorHandler != null)
                    errorHandler(this, new ErrorOccurredEventArgs(ex.ToString(), ex.StackTrace, ActiveRenderContext.GraphicsDataWithError));
            }            

            // Once more than one second has passed, fps is the frame count divided by elapsed
            // seconds; for example 45 frames in 1200 ms gives 45 / 1.2 = 37.5. The counter then
            // resets.
            pendingRedraws++;
            if (frameStopwatch.ElapsedMilliseconds > 1000)
            {
                frameStopwatch.Stop();

                fps = pendingRedraws / ((float)frameStopwatch.ElapsedMilliseconds / 1000.0f);

                pendingRedraws = 0;
                frameStopwatch.Restart();
            }
        }

        /// <summary>
        /// Draws a translucent white track len + 2 wide, then a green gradient fill len * phase /
        /// numPhases wide, outlined in green. Integer division applies: len 100, phase 1, numPhases
        /// 3 gives a 33-pixel fill and a 32-pixel outline. numPhases must be nonzero.
        /// </summary>
        private static void DrawProgressBar(System.Windows.Forms.PaintEventArgs paintEventArgs, int startY, int phase, int numPhases, int startX, int len)
        {
            paintEventArgs.Graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(140, System.Drawing.Color.White)), startX + 1, startY + 2, len + 2, 11);

            paintEventArgs.Graphics.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(startX + 1, 0), new System.Drawing.Point(startX + len * 2, 0), System.Drawing.Color.FromArgb(220, System.Drawing.Color.Green), System.Drawing.Color.FromArgb(220, System.Drawing.Color.LawnGreen)),
                startX + 2, startY + 3, len * phase / numPhases, 9);

            paintEventArgs.Graphics.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.FromArgb(240, System.Drawing.Color.Green)), startX + 2, startY + 3, len * phase / numPhases - 1, 8);
        }

        private static void DrawPointerArrow(System.Windows.Forms.PaintEventArgs paintEventArgs, int startY, int startX, string text, System.Drawing.Font font)
        {
            // Builds a small arrow outline inside a 5×10 unit box before placing it.
            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                path.AddLine(0, 0, 5, 0);
                path.AddLine(5, 2, 2, 2.05f);
                path.AddLine(2.05f, 2, 2.05f, 10);
                path.AddLine(2.05f, 10, 0, 10);
                path.AddLine(0, 10, 0, 0);
                path.CloseFigure();

                // Matrix operations prepend by default, so points are scaled 1.5×, then rotated
                // 225 degrees, then moved to the end of the measured text (startX plus its width,
                // startY plus its height minus 4).
                SizeF size = paintEventArgs.Graphics.MeasureString(text, font);
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                matrix.Translate(startX + size.Width, startY + size.Height - 4);
                matrix.Rotate(225);
                matrix.Scale(1.5f, 1.5f);
                path.Transform(matrix);

                // The arrow is filled with a vertical green-to-lawn-green gradient and outlined in
                // dark green.
                paintEventArgs.Graphics.FillPath(new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(0, startY + (int)size.Height - 2), new System.Drawing.Point(0, startY - 6), System.Drawing.Color.Green, System.Drawing.Color.LawnGreen), path);
                paintEventArgs.Graphics.DrawPath(new System.Drawing.Pen(System.Drawing.Color.DarkGreen), path);
            }
        }
               
        internal void CheckGraphicsError()
        {
			// Checks OpenGL only; a Direct3D context returns at once.
			if (ActiveRenderContext.IsDirect3D) return;

			int error = OpenGL.gl.GetError();

			// A nonzero GetError code with shader support turns off
			// ControlInfo.ShadersHqrMainSwitch, adjusts shadow maps, releases shaders and
			// compositing objects and repaints. Without shader support it throws, which OnPaint
			// catches and reports.
			if (error != 0)
			{
				if (ActiveRenderContext.ShadersSupported)
				{
					ControlInfo.ShadersHqrMainSwitch = false;
					ResizeShadowMapsIfNeeded();
					DisposeShaders();
					ReleaseCompositingObjects();
					Invalidate();
				}
				else throw new EyeshotException(ActiveRenderContext.GetErrorString(error));
			}
		}

		private void EnterErrorState()
        {
            // Sets isPanning, which makes DrawSoftware show the blue "rendering stopped" panel,
            // disables the control, notifies the parent and logs the paint exception message as an
            // error.
            isPanning = true;
            SetEnabledState(false);
			NotifyParentChanged(true);
			LogMessage(MessageStrings.PaintExceptionInfo, TraceLevel.Error, null);
        }

        internal void ReportError(string currentSolveError)
        {
            // StatusText becomes the detail text DrawSoftware shows under the red headline.
            StatusText = currentSolveError;
            SetErrorFlag(true);
        }
             
        private void SetErrorFlag(bool err)
        {
            // Clearing the flag also drops the render context's GraphicsDataWithError when a
            // context exists. In both directions the control is enabled exactly when err is false,
            // and the parent is notified.
            ControlInfo.errorInPaint = err;

            if (err == false)
				if (ActiveRenderContext != null)
					ActiveRenderContext.GraphicsDataWithError = null;

            SetEnabledState(!err);
            NotifyParentChanged(err);            
        }

        /// <summary>
        /// Enables the drawing when not in design mode.
        /// </summary>
        /// <param name="value">True to enable the drawing.</param>
        private void SetEnabledState(bool value)
        {
			// In design mode IsEnabled is left unchanged.
			if (!IsDesignMode())
				base.IsEnabled = value;
		}

        /// <summary>
        /// Returns a rectangle with rounded corners
        /// </summary> 
		/// <param name="rect"></param>
		/// <param name="r">rounding radius</param>
		/// <returns></returns>
		private System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(Rectangle rect, int r)
        {
            // Each corner is a quarter arc inside a square 2r wide, taken clockwise from top-left
            // (180°), top-right (270°), bottom-right (0°) and bottom-left (90°), with straight
            // edges between; for rect (0,0,100,50) and r = 5 the first arc fills (0,0)–(10,10).
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddArc(rect.X, rect.Y, r * 2, r * 2, 180, 90);
            gp.AddLine(rect.X + r, rect.Y, rect.Right - r * 2, rect.Y);

            gp.AddArc(rect.X + rect.Width - r * 2, rect.Y, r * 2, r * 2, 270, 90);
            gp.AddLine(rect.Right, rect.Y + r * 2, rect.Right, rect.Y + rect.Height - r * 2);

            gp.AddArc(rect.X + rect.Width - r * 2, rect.Y + rect.Height - r * 2, r * 2, r * 2, 0, 90);
            gp.AddLine(rect.Right - r * 2, rect.Bottom, rect.X + r * 2, rect.Bottom);

            gp.AddArc(rect.X, rect.Bottom - r * 2, r * 2, r * 2, 90, 90);
            gp.AddLine(rect.X, rect.Bottom - r * 2, rect.X, rect.Y + r * 2);

            gp.CloseFigure();
            return gp;
        }

        /// <summary>
        /// Returns a rectangle with a corner cut
        /// </summary>        
        /// <param name="rect"></param>
        /// <param name="cornerCut"></param>
        /// <returns></returns>
        private System.Drawing.Drawing2D.GraphicsPath CreateTabPath(Rectangle rect, int cornerCut)
        {
            // The outline runs along the top to x1, drops by y1, continues at that height to the
            // right edge, then goes down, across the bottom and back up the left edge.
            int x1 = 80;
            int y1 = 20;

            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddLine(rect.X, rect.Y, rect.X + x1, rect.Y);
            gp.AddLine(rect.X + x1, rect.Y, rect.X + x1, rect.Y + y1);
            gp.AddLine(rect.Right, rect.Y + y1, rect.Right, rect.Y + rect.Height);
            gp.AddLine(rect.Right, rect.Bottom, rect.X, rect.Bottom);
            gp.AddLine(rect.X, rect.Bottom, rect.X, rect.Y);
            gp.CloseFigure();
            return gp;
        }

        /// <summary>
        /// Updates the design mode scene on Bitmap.
        /// *** DESIGN MODE ***
        /// </summary>      
        [System.Diagnostics.Conditional("WINFORMS")]
        internal void UpdateDesignModeScene()
        {
            // Conditional("WINFORMS") removes calls at compile time unless WINFORMS is defined.
            // IsHovering guards against reentry: a call made during a running update, or while
            // isDesignTimeActive, returns at once. designTimeHandler runs before the offscreen
            // render and designTimeCallback after it.
            if (IsHovering)
                return;

            if (isDesignTimeActive)
                return;

            IsHovering = true;

            designTimeHandler?.Invoke();

            RenderOffscreenScene();

            designTimeCallback?.Invoke();

            IsHovering = false;
        }

        /// <summary>
        /// Renders the Workspace content on a System.Drawing.Bitmap and stores it in the internal ScreenCapture variable to be used in design mode.
        /// </summary>
        /// <returns></returns>
        internal bool RenderOffscreenScene()
        {			
            // Returns false without rendering while IsSelectionEnabled is true (between BeginInit
            // and EndInit) or when there is no render context.
            if (IsSelectionEnabled || ActiveRenderContext == null)
                return false;

            ActiveRenderContext.MakeCurrent();

            // --------------------
            // Update camera params
            // --------------------

            bool somethingChanged = false;

            // Each viewport without a camera gets a default one before its camera is set up for
            // the current height; somethingChanged records whether any viewport or the manipulator
            // changed its icons, and UI elements are recompiled only then.
            for (int viewportIndex = 0; viewportIndex < Viewports.Count; viewportIndex++)
            {
                Viewport vp = Viewports[viewportIndex];
                if (vp.Camera == null)
                    vp.Camera = Viewport.CreateDefaultCameraForViewport();
                vp.SetupViewportCamera(GetHeight(), true);
                somethingChanged |= vp.UpdateIcons();
            }

            somethingChanged |= Manipulator.UpdateIcons();

            if (somethingChanged)
                CompileUserInterfaceElements();

            if (Viewports.Count > 0)
                RefreshWorkspaceState();

            // --------------------------------
            // Update ScreenCapture
            // --------------------------------

            int snapshotWidth = GetWidth();
            int snapshotHeight = GetHeight();

            // A zero width or height returns false before ScreenCapture is touched, so the
            // previous capture is kept.
            if (GetHeight() == 0 || GetWidth() == 0)
                return false;

            if (ScreenCapture != null)
                ScreenCapture.Dispose();
            // The pixel format follows the renderer: 32-bit ARGB (4 bytes per pixel) for the
            // native renderer, 24-bit RGB (3) otherwise; Bpp in dsp below uses the same test so
            // the two match.
            ScreenCapture = new System.Drawing.Bitmap(snapshotWidth, snapshotHeight, UsesNativeRendererFlag() ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);

            Rectangle textureMosaicLocation = new Rectangle(0, 0, snapshotWidth, snapshotHeight);
            
            hasFocus = true;
            // The whole bitmap is locked write-only so DrawSceneToBitmap can write pixels straight
            // into bmpData; it must be unlocked before the bitmap is used again.
            BitmapData bmpData = ScreenCapture.LockBits(textureMosaicLocation, ImageLockMode.WriteOnly, ScreenCapture.PixelFormat);

			var dsp = new DrawSceneParams
			{
				DrawScale = 1.0f,
				LineWeightFactor = 1.0f,
				DrawOverlay = true,
				IsDesignMode = true,
				SwapBuffer = false,
				Entities = Entities,
				Blocks = Blocks,
				RenderContext = ActiveRenderContext,
				Bpp = UsesNativeRendererFlag() ? 4 : 3
			};

			// fboTex is null here, so DrawSceneToBitmap takes the bitmap path with a computed
			// stride.
			DrawSceneToBitmap(dsp, 0, 0, snapshotWidth, snapshotHeight, bmpData, null, hasBackground: true, drawSceneFunc: RenderScene);

			ScreenCapture.UnlockBits(bmpData);
			// Flipped vertically after unlocking, the same flip applied to the text bitmaps used
			// for the mosaics.
			ScreenCapture.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipY);

            return true;
        }

        internal void DrawSceneToBitmap(DrawSceneParams p, int x, int y1, int w, int h, System.Drawing.Imaging.BitmapData bitmapDataIn, TextureBase fboTex, bool hasBackground, devDept.Graphics.RenderContextBase.drawSceneFuncDelegate drawSceneFunc)
        {
			var currentViewport = (Viewport)p.Viewport;

			// With no texture target, pixels go to bitmapDataIn and the stride is converted from
			// bytes to pixels (Stride 1200 with Bpp 3 gives 400); with a texture, that texture is
			// the target and stride stays 0.
			int stride = 0;
            TextureBase fboGPU = null;
            if (fboTex == null)
                stride = bitmapDataIn.Stride / p.Bpp;
            else
                fboGPU = fboTex;

            System.Drawing.Point backupLocation = new System.Drawing.Point();
            // A viewport carried by p is moved to y = control height − viewport height and the
            // view frame is updated before drawing, so its placement is measured from the bottom
            // edge.
            if (currentViewport != null)
            {
                // Force viewport Y coordinate
                backupLocation = currentViewport.Location;
                currentViewport.Location = new System.Drawing.Point(0, GetHeight() - currentViewport.Size.Height);
                p.UpdateViewFrame();
            }

            ((devDept.Graphics.RenderContext)ActiveRenderContext).DrawOnTextureOrBitmap(fboGPU, null, bitmapDataIn, stride, IsAntiAliasingAvailable, AskForAntiAliasing,
                ControlInfo.RealAntialiasingSamples, w, h, drawSceneFunc, p, hasBackground, p.Bpp, false);

            // Puts the viewport back at its saved location after drawing.
            if (currentViewport != null)
                currentViewport.Location = backupLocation;
        }

        /// <summary>
        /// Stretch bitmap to fill buffer, centered and without distortions
        /// </summary>
        /// <param name="bufferWidth"></param>
        /// <param name="bufferHeight"></param>
        /// <param name="g"></param>
        /// <param name="image"></param>
        internal void DrawImageFit(int bufferWidth, int bufferHeight, System.Drawing.Graphics g, System.Drawing.Image image)
        {
            float imageScale;

            float imageWidth = image.Width;
            float imageHeight = image.Height;

            int halfBufferWidth = bufferWidth / 2;
            int halfBufferHeight = bufferHeight / 2;

            float scaleViewportX = (float)bufferWidth / imageWidth;
            float scaleViewportY = (float)bufferHeight / imageHeight;

            // The larger of the two ratios is used, so the image covers the whole buffer with its
            // aspect kept and is centered, with the overflow cropped; a 400×400 image in an
            // 800×600 buffer has ratios 2 and 1.5 and is drawn 800×800 at (0, −100).
            imageScale = Math.Max(scaleViewportX, scaleViewportY);

            g.DrawImage(image,
                halfBufferWidth - (imageWidth / 2.0f) * imageScale,
                halfBufferHeight - (imageHeight / 2.0f) * imageScale,
                imageWidth * imageScale,
                imageHeight * imageScale);
        }

        private void RebuildRenderSurfaces()
        {
            // Does nothing without a render context; otherwise resizes shadow maps, capture
            // surfaces, post-process targets and compositing, in that order.
            if (ActiveRenderContext == null)
                return;

            ResizeShadowMapsIfNeeded();
            ResizeCaptureSurfaces();
            ResizePostProcessTargets();
            ResizeCompositing();
        }

        private void SetShadowPolygonOffset(bool first, bool second)
        {
            // Passes both flags straight to RenderContext.SetupPolygonOffsetForShadow.
            RenderContext.SetupPolygonOffsetForShadow(first, second);
        }
        #endregion

		/// <summary>
		/// Handle[s] a resize event
		/// </summary>       
		protected override void OnResize(System.EventArgs e)
		{
			// Resize events are ignored while printing.
			if (IsPrinting)
				return;

			if (ActiveRenderContext != null)
			{
				// The context is made current before Resize; setting IsCameraLocked here lets the
				// first-resize update below run.
				ActiveRenderContext.MakeCurrent();
				ActiveRenderContext.Resize(this.Size);
				IsCameraLocked = true;
			}

			this.ProgressBar.ResizeProgressBar();

			ResizeViewports();

			// Setup 3d scene viewports
			if (Viewports != null && Viewports.Count > 0)
			{
				OnViewportsInitialized();

				// timerTicks++ == 0 is true only on the first resize that finds viewports, so
				// sorted entities are updated once.
				if (timerTicks++ == 0 && IsCameraLocked)
					UpdateSortedEntities();
			}

			// Cameras, backgrounds and render surfaces are rebuilt only above 2×2 pixels with
			// viewports2 set. controlSize is updated afterwards, so ResizeViewports, which ran
			// earlier, compared the new height against the previous one.
			if (GetWidth() > 2 && GetHeight() > 2 && viewports2 != null)
            {
                foreach (Viewport viewport in this.Viewports)
                {
                    viewport.SetupViewportCamera(GetHeight(), false);
					if (ActiveRenderContext != null)
						viewport.CompileBackground();
				}

				RebuildRenderSurfaces();
				controlSize = this.Size;
			}

			// In design mode or with AutoRefresh on, only the progress bar's visibility is
			// evaluated; otherwise a repaint is requested and isTooltipVisible is set.
			if (IsDesignMode() || isDragging)
			{
				if (ActiveRenderContext != null)
					this.ProgressBar.EvaluateVisibility();
            }
            else
            {
				if (ActiveRenderContext != null)
				{
					Invalidate();
					isTooltipVisible = true;
				}
			}

			// With the native renderer and a usable size, the back buffer is painted and swapped
			// at once when doRender is set; otherwise Refresh runs when IsExperimentalRenderer is
			// set.
			if (UsesNativeRendererFlag() && ActiveRenderContext != null && GetWidth() > 2 && GetHeight() > 2)
            {
                if (doRender)
                {
                    PaintBackBuffer();
                    SwapBuffers();
                }
				else if (IsExperimentalRenderer)
					Refresh();
			}			
			
            // An existing formTimer is stopped and started again through StartRefreshTimer.
            if (ActiveRenderContext != null && (formTimer != null))
            {
                formTimer.Stop();
                StartRefreshTimer();
            }
            

            base.OnResize(e);
        }

        /// <summary>
        /// Applies the OpacityMask property.
        /// *** WPF ***
        /// </summary>
        protected void ApplyOpacityMask()
        {
            // Builds the mask from each viewport's rounded path, using borderOptions.CornerRadius;
            // a viewport too small for a path still adds an empty geometry, so the group has one
            // child per viewport.
            var drawingBrush = new System.Windows.Media.DrawingBrush();
            var geometryDrawing = new System.Windows.Media.GeometryDrawing();
            var geometryGroup = new System.Windows.Media.GeometryGroup();

            for (int i = 0; i < Viewports.Count; i++)
            {
                System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry();
                System.Windows.Media.PathGeometry tmpGeometry = Viewports[i].GetPathGeometry(borderOptions.CornerRadius);
                
                if (tmpGeometry != null) //null if viewport is too small
                    geometry.AddGeometry(tmpGeometry);

                geometryGroup.Children.Add(geometry);
            }

            geometryDrawing.Geometry = geometryGroup;
            // An opacity mask uses only the brush's alpha, so the solid blue makes the covered
            // areas fully visible; aliased edges give the mask hard borders.
            geometryDrawing.Brush = System.Windows.Media.Brushes.Blue;
            drawingBrush.Drawing = geometryDrawing;

            base.SnapsToDevicePixels = true;
            base.VisualEdgeMode = System.Windows.Media.EdgeMode.Aliased;

            this.OpacityMask = drawingBrush;
        }


        private void ResizeCaptureSurfaces()
        {
            if (ActiveRenderContext == null)
                return;

            // Skips capture surface resizing when either dimension is zero or negative; the
            // antialiasing state is passed so the surfaces match it.
            if (GetWidth() <= 0 || GetHeight() <= 0)
                return;

            ActiveRenderContext.ResizeSurfacesForCapture(Size, ControlInfo.IsAntiAliasingEnabled());
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int LayoutMode
        {
            // LayoutMode is stored in lastWidth; setting it with more than one viewport re-lays
            // out the viewports and refreshes the workspace.
            get { return lastWidth; }
            set
            {
                lastWidth = value;

                if (Viewports.Count > 1)
                {
                    OnViewportsInitialized();
					RefreshWorkspace();
				}

			}
		}

        /// <summary>
        /// Resizes the viewports to fit the current window size.
        /// </summary>
        protected void ResizeViewports()
        {
			// Keeps zoom tied to height: each camera's ZoomFactor is multiplied by the new height
			// divided by controlSize.Height. Going from 400 to 600 pixels tall gives 1.5, so a
			// ZoomFactor of 2 becomes 3. Viewports 2 pixels or smaller in either dimension are
			// skipped.
			if (Math.Min(GetWidth(), GetHeight()) <= 2 || viewports2 == null)
				return;

			float factor = (float)GetHeight() / controlSize.Height;

			foreach (Viewport viewport in Viewports)
			{
				if (Math.Min(viewport.Size.Width, viewport.Size.Height) <= 2)
					continue;

				viewport.Camera.ZoomFactor *= factor;
			}
		}

        /// <summary>
        /// Updates the toolbars of the given viewport, or of all viewports when it is null.
        /// </summary>        
        /// <param name="actualDrawingViewport"></param>
        private void ApplyToolBarsToViewports(Viewport actualDrawingViewport)
        {
            // With no viewports nothing is updated; a null argument updates all viewports,
            // otherwise only the given one.
            if (viewports2.Count == 0)
                return;

            if (actualDrawingViewport == null)
            {
                foreach (Viewport viewport in Viewports)
                    ApplyViewportToolBars(viewport);
            }
            else
                ApplyViewportToolBars(actualDrawingViewport);
        }

        private void ApplyViewportToolBars(Viewport singleViewport)
        {
            // Every toolbar of the viewport is updated, and the progress bar too when this
            // viewport is the one at progressBar.ViewportIndex.
            foreach (var toolBar in singleViewport.ToolBars)
                toolBar.UpdateToolBar(this, singleViewport);

            if (Viewports[progressBar.ViewportIndex] == singleViewport)
				progressBar.UpdateToolBar(this, singleViewport);
        }

        /// <summary>
        /// Tries to set the focus to the control.
        /// </summary>        
        /// <returns></returns>
        public bool SetFocus(System.Windows.Input.KeyEventArgs keyEventArgs = null)
        {
			// Returns false when the control is not focusable or is disabled. With the native
			// renderer the control focuses itself; otherwise isSizeChanged is set first, so the
			// OnLostFocus that moving focus to HostedControl may cause skips the FocusBridge and
			// SceneController notifications.
			if (Focusable && IsEnabled)
            {
                if (UsesNativeRendererFlag())
                    return this.Focus();

                isSizeChanged = true;

				bool result = HostedControl.Focus();

				// A supplied key event is replayed through OnKeyDown only after focus succeeds.
				if (result && keyEventArgs != null)
				{
					OnKeyDown(keyEventArgs);
				}

				return result;
			}
			
			return false;
        }

		/// <summary>
		/// Raised when the control receives the input focus.
		/// </summary>
		/// <remarks>
		/// WPF LOGIC (every override has a base.OnxxxFocus() )
		/// </remarks>
		protected override void OnGotFocus(System.EventArgs e)
		{
			// Without the native renderer, a control that is not hit-test visible ignores the
			// focus change and does not call the base handler.
			if (!UsesNativeRendererFlag() && !IsHitTestVisible)
				return;

			hasFocus = true;

            InitializeMouse3DDevice();

			// Design mode refreshes the view; otherwise, with viewports and a context, the back
			// buffer is painted and swapped at once.
			if (IsDesignMode())
                RefreshView();
			else if (viewports2.Count > 0 && ActiveRenderContext != null)
			{
                PaintBackBuffer();
                SwapBuffers();
			}

			base.OnGotFocus(e);
		}

		/// <summary>
		/// Raised when the control loses the focus.
		/// </summary>
		/// <remarks>
		/// WPF LOGIC (every override has a base.OnxxxFocus() )
		/// </remarks>
		protected override void OnLostFocus(System.EventArgs e)
		{
			if (!UsesNativeRendererFlag() && !IsHitTestVisible)
				return;

			hasFocus = false;

            if (IsDesignMode())
                Invalidate();
            else
            {
				PaintBackBuffer();
				SwapBuffers();
            }

            // isSizeChanged suppresses the FocusBridge and SceneController lost-focus calls once
            // and is then reset.
            if (!isSizeChanged)
			{
				FocusBridge.OnLostFocus();
                SceneController.OnLostFocus();
            }
            isSizeChanged = false;

			base.OnLostFocus(e);
		}        

		/// <summary>
		/// Raised when the mouse enters the control.
		/// </summary>
		/// <remarks>
		/// WPF LOGIC (every override has a base.OnxxxFocus() )
		/// </remarks>
		protected override void OnMouseEnter(System.EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Raised when the mouse leaves the control.
		/// </summary>
		/// <remarks>
		/// WPF LOGIC (every override has a base.OnxxxFocus() )
		/// </remarks>
		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave(e);

			// Records whether any hover state below was cleared: a picked view cube item,
			// highlighted toolbar buttons of the active viewport, a highlighted progress bar
			// Cancel button, or magnifying glass zoom factors.
			bool redrawBecauseOfProgressBar = false;

			if (Viewports.Count > 0)
			{
				var itemToRefresh = ActiveViewport().ViewCubeIcon;

                if (itemToRefresh != null && itemToRefresh.Visible && itemToRefresh.PickedEntity != null)
                {
                    itemToRefresh.PickedEntity = null;

                    redrawBecauseOfProgressBar = true;
                }

                foreach (var toolBar in ActiveViewport().ToolBars)
                {
                    if (toolBar.Visible)
                    {
                        foreach (ToolBarButton toolBarButton in toolBar.Buttons)
                            if (toolBarButton.GetButtonState() == ToolBarButton.ToolBarButtonState.Highlited)
                            {
                                toolBarButton.SetButtonState(ToolBarButton.ToolBarButtonState.Normal);
                                redrawBecauseOfProgressBar = true;
                            }
                    }
                }

                if (ProgressBar != null && ProgressBar.IsVisible() && ProgressBar.CancelButton.Visible && progressBar.CancelButton.GetButtonState() == ToolBarButton.ToolBarButtonState.Highlited)
				{
					progressBar.CancelButton.SetButtonState(ToolBarButton.ToolBarButtonState.Normal);
					redrawBecauseOfProgressBar = true;
				}
            }

            if (ActionMode == actionType.MagnifyingGlass)
            {
                MagnifyingGlass.ResetLupeZoomFactors(true);
                redrawBecauseOfProgressBar = true;
            }

            // Any of those changes triggers one immediate back-buffer paint, unless a redraw is
            // already pending.
            if (redrawBecauseOfProgressBar && !IsRedrawPending)
            {
                PaintBackBuffer();
                SwapBuffers();
            }
        }

        /// <summary>
        /// Calls the ProgressChanged if assigned.        
        /// </summary>
        /// <param name="e">ProgressChangedEventArgs instance</param>
        protected void FireProgressChanged(devDept.WorkUnit.ProgressChangedEventArgs e)
        {
            // Raises progress only when a handler is assigned to progressHandler.
            if (this.progressHandler != null)
                this.progressHandler(this, e);
        }

		#region IWorkspaceInternal Members

		void IWorkspaceInternal.PreSaveOpenFile(bool clearEntities)
		{
			// Saves the action mode and the cursor returned by ApplyActionCursor(Wait) so
			// PostSaveOpenFile can restore both; the action mode is then cleared, and entities are
			// cleared only on request.
			currentState = new SavedCursorState()
			{
				SavedActionMode = ActionMode,
				SavedCursor = ApplyActionCursor(cursorType.Wait)
			};

			ActionMode = actionType.None;

			if (clearEntities)
				Clear();
		}

		void IWorkspaceInternal.PostSaveOpenFile()
		{
			// Requires a prior PreSaveOpenFile: it reads both saved values through .Value and then
			// clears currentState.
			RestoreCursors(currentState.SavedCursor.Value);
			ActionMode = currentState.SavedActionMode.Value;

			currentState = null;
		}

		#endregion
		/// <summary>
		/// Obsolete overload
		/// Utility function that returns the bounding box of the supplied list of <see cref="Entity">entities</see>.
		/// </summary>
		/// <param name="entList"></param>
		/// <param name="globalMin"></param>
		/// <param name="globalMax"></param>
		public static void EvaluateBoundingBox(System.Collections.Generic.ICollection<Entity> entList, out Point3D globalMin, out Point3D globalMax)
		{
			// Starts inverted (min at MaxValue, max at MinValue) so the first entity sets every
			// axis; each axis is widened on its own. An empty collection returns these starting
			// values unchanged, with min greater than max.
			globalMin = Point3D.MaxValue;
			globalMax = Point3D.MinValue;

			foreach (var entity in entList)
			{
				if (entity.BoxMin.X < globalMin.X)
					globalMin.X = entity.BoxMin.X;
				if (entity.BoxMax.X > globalMax.X)
					globalMax.X = entity.BoxMax.X;
				if (entity.BoxMin.Y < globalMin.Y)
					globalMin.Y = entity.BoxMin.Y;
				if (entity.BoxMax.Y > globalMax.Y)
					globalMax.Y = entity.BoxMax.Y;
				if (entity.BoxMin.Z < globalMin.Z)
					globalMin.Z = entity.BoxMin.Z;
				if (entity.BoxMax.Z > globalMax.Z)
					globalMax.Z = entity.BoxMax.Z;
			}
		}

		#region Methods
		/// <summary>
		/// Signals the object that initialization is starting (Implements ISupportInitialize).
		/// </summary>
		public override void BeginInit()
		{
			// Pairs with EndInit: in design mode a refresh suppression is pushed and later popped;
			// IsSelectionEnabled stays true in between, which makes RenderOffscreenScene return
			// false.
			if (IsDesignMode())
				PushRefreshSuppression();

			IsSelectionEnabled = true;
		}

		/// <summary>
		/// Signals the object that initialization is complete (Implements ISupportInitialize).
		/// </summary>
		public override void EndInit()
		{
			IsSelectionEnabled = false;

			if (IsDesignMode())
				PopRefreshSuppression();

			// The size at the end of initialization becomes the baseline that ResizeViewports uses
			// for its first zoom ratio.
			controlSize = this.Size;
		}
		#endregion

        
        /// <summary>
		/// Rebinds the 3D mouse events.
		/// </summary>
		internal void RebindMouse3DEvents()
        {
            // The handlers are removed first so repeated calls do not stack extra subscriptions;
            // they are attached again only when the control is Enabled.
            this.Mouse3DMove -= new devDept.Eyeshot.Control.Mouse3D.MoveEventHandler(this.OnMouse3DMove);
            this.Mouse3DButtonDown -= new devDept.Eyeshot.Control.Mouse3D.ButtonEventHandler(this.OnMouse3DButtonDown);
            this.Mouse3DButtonUp -= new devDept.Eyeshot.Control.Mouse3D.ButtonEventHandler(this.OnMouse3DButtonUp);

            if (this.Enabled)
            {
                this.Mouse3DMove += new devDept.Eyeshot.Control.Mouse3D.MoveEventHandler(this.OnMouse3DMove);
                this.Mouse3DButtonDown += new devDept.Eyeshot.Control.Mouse3D.ButtonEventHandler(this.OnMouse3DButtonDown);
                this.Mouse3DButtonUp += new devDept.Eyeshot.Control.Mouse3D.ButtonEventHandler(this.OnMouse3DButtonUp);
            }
        }

        private static SelectionBoxColorsSettings CreateDefaultSelectionColors()
        {
            // Returns a new settings object on each call.
            return new SelectionBoxColorsSettings();
        }

    }
}
