/*
 * Manages the WinForms side of the rendering control: resize, focus and mouse-leave events rebuild
 * render surfaces, rescale camera zoom and repaint the back buffer. Design-time and off-screen
 * frames go through RenderSceneToBitmap, which prepares each viewport's camera, draws into a
 * locked 24-bit bitmap through DrawSceneToLockedBitmap, then flips it vertically. Shader state
 * changes through UseShaders, SetupShaders and ResetShaders, and RecoverFromGlError turns shaders
 * off when OpenGL reports an error. The renderSize field links OnResize and ResizeViewports, so
 * each resize scales zoom by the ratio of the new height to the last rebuilt height. Helpers cover
 * bounding boxes, block-attribute synchronization and toolbar buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using Matrix = System.Drawing.Drawing2D.Matrix;
using Point = System.Drawing.Point;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using devDept.Diagnostic;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using Mouse3D = devDept.Eyeshot.Control.Mouse3D;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Base class that inherits from Control providing ISupportInitialize implementation and a constructor for subclasses to instantiate the rendering window.
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// The last size the render surfaces were built for.
        /// </summary>
        private Size renderSize;

        /// <summary>
        /// Paints an arrow marker next to the specified characters on the specified <see cref="PaintEventArgs"/>.
        /// </summary>
        /// <param name="e"><see cref="PaintEventArgs"/> where to draw the marker.</param>
        /// <param name="y">Pixel position of the characters.</param>
        /// <param name="x">Pixel position of the characters.</param>
        /// <param name="msg">Characters next to which the marker is drawn.</param>
        /// <param name="font"><see cref="Font"/> used to measure the characters.</param>
        private static void DrawArrowMarker(PaintEventArgs e, int y, int x, string msg, Font font)
        {
            // The outline is a closed shape about 5 units wide and 10 tall, built at the origin.
            // The matrix calls below use the default prepend order, so the points are scaled by
            // 1.5 first, then rotated 225 degrees, then moved to the end of the measured text.
            GraphicsPath path = new GraphicsPath();
            // Builds the arrow shape
            path.AddLine(0, 0, 5, 0);
            path.AddLine(5, 2, 2, 2.05f);
            path.AddLine(2.05f, 2, 2.05f, 10);
            path.AddLine(2.05f, 10, 0, 10);
            path.AddLine(0, 10, 0, 0);
            path.CloseFigure();
            // Measure the characters.
            SizeF textSize = e.Graphics.MeasureString(msg, font);
            // Defines a transform matrix
            Matrix matrix = new Matrix();
            // Translates the origin
            matrix.Translate(x + textSize.Width, y + textSize.Height - 4);
            // Rotates
            matrix.Rotate(225f);
            // Enlarges
            matrix.Scale(1.5f, 1.5f);
            // Transforms the arrow using the transformation matrix.
            path.Transform(matrix);
            // Paints the arrow.
            e.Graphics.FillPath(new LinearGradientBrush(new Point(0, y + (int)textSize.Height - 2), new Point(0, y - 6), Color.Green, Color.LawnGreen), path);
            // Draws the arrow border.
            e.Graphics.DrawPath(new Pen(Color.DarkGreen), path);
        }

        /// <summary>
        /// Detects OpenGL errors during paint operations and switches off the shaders if available
        /// </summary>
        internal void RecoverFromGlError()
        {
            // gl.GetError is an OpenGL call, so Direct3D contexts skip the check entirely.
            if (renderContext.IsDirect3D) { return; }

            // OpenGL's GetError returns one pending error flag and clears it, so a single call per
            // paint sees at most one error.
            var error = OpenGL.gl.GetError();
            if (error != OpenGL.gl.NO_ERROR)
            {
                // With shader support, recovery turns off the high-quality main switch, rebuilds
                // shadow maps, releases shaders and compositing objects, then schedules a repaint,
                // so the next frame is drawn without shaders.
                if (renderContext.ShadersSupported)
                {
                    ControlData.ShadersHqrMainSwitch = false;
                    UpdateShadowMaps();
                    ResetShaders();
                    FreeCompositingObjects();
                    Invalidate();
                }
                else
                {
                    // Without shader support there is nothing to turn off, so the error surfaces
                    // as an EyeshotException carrying the context's text for the error code.
                    throw new EyeshotException(renderContext.GetErrorString(error));
                }
            }
        }

        /// <summary>
        /// Marks selection as pending, disables the control outside design mode, turns on WinForms
        /// double buffering and logs an error trace.
        /// </summary>
        private void HandleRenderFailure()
        {
            IsSelectionPending = true;
            SetEnabledUnlessDesign(false);
            DoubleBuffered = true;
            TraceLog("Fails to create OpenGL context. Check native libraries setup.", TraceLevel.Error, null);
        }

        /// <summary>
        /// Stores the message in StatusText before entering the error state, so the text is in
        /// place when the control is disabled.
        /// </summary>
        internal void SetPaintError(string message)
        {
            StatusText = message;
            SetPaintError(true);
        }

        /// <summary>
        /// With error true the control is disabled (outside design mode) and double-buffered. With
        /// error false the context's GraphicsDataWithError is cleared first, then the control is
        /// enabled again and double buffering is turned off.
        /// </summary>
        private void SetPaintError(bool error)
        {
            ControlData.errorInPaint = error;
            if (!error && renderContext != null)
            {
                renderContext.GraphicsDataWithError = null;
            }
            SetEnabledUnlessDesign(!error);
            DoubleBuffered = error;
        }

        /// <summary>
        /// In design mode Enabled is left as it is, so these paths never change the value the
        /// designer shows.
        /// </summary>
        private void SetEnabledUnlessDesign(bool enabled)
        {
            if (!IsDesignMode())
            {
                Enabled = enabled;
            }
        }

        /// <summary>
        /// Creates a rounded rectangle of the specified size and radius.
        /// </summary>
        /// <param name="rect"><see cref="Rectangle"/> that defines the base of the rounded rectangle.</param>
        /// <param name="radius">Radius of the corners.</param>
        /// <returns>A <see cref="GraphicsPath"/>.</returns>
        private GraphicsPath CreateRoundedRectPath(Rectangle rect, int radius)
        {
            // Joins four quarter arcs of diameter 2*radius, clockwise from the top-left corner
            // (start angle 180 degrees). GraphicsPath links each arc to the next segment with a
            // straight line. For example, rect (0,0,100,50) with radius 5 places the 10x10 arc
            // boxes at (0,0), (90,0), (90,40) and (0,40).
            GraphicsPath path = new GraphicsPath();
            path.AddArc(rect.X, rect.Y, radius * 2, radius * 2, 180f, 90f);
            path.AddLine(rect.X + radius, rect.Y, rect.Right - radius * 2, rect.Y);
            path.AddArc(rect.X + rect.Width - radius * 2, rect.Y, radius * 2, radius * 2, 270f, 90f);
            path.AddLine(rect.Right, rect.Y + radius * 2, rect.Right, rect.Y + rect.Height - radius * 2);
            path.AddArc(rect.X + rect.Width - radius * 2, rect.Y + rect.Height - radius * 2, radius * 2, radius * 2, 0f, 90f);
            path.AddLine(rect.Right - radius * 2, rect.Bottom, rect.X + radius * 2, rect.Bottom);
            path.AddArc(rect.X, rect.Bottom - radius * 2, radius * 2, radius * 2, 90f, 90f);
            path.AddLine(rect.X, rect.Bottom - radius * 2, rect.X, rect.Y + radius * 2);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// The notch is a fixed 80x20 pixels. The top edge runs 80 px from the left, drops 20 px,
        /// and the rest of the top lies 20 px lower. For rect (0,0,200,100) the outline passes
        /// (0,0), (80,0), (80,20), (200,20), (200,100), (0,100), because AddLine joins each segment
        /// to the end of the previous one.
        /// </summary>
        private GraphicsPath CreateNotchedRectPath(Rectangle rect, int radius)
        {
            int notchWidth = 80;
            int notchHeight = 20;
            GraphicsPath path = new GraphicsPath();
            path.AddLine(rect.X, rect.Y, rect.X + notchWidth, rect.Y);
            path.AddLine(rect.X + notchWidth, rect.Y, rect.X + notchWidth, rect.Y + notchHeight);
            path.AddLine(rect.Right, rect.Y + notchHeight, rect.Right, rect.Y + rect.Height);
            path.AddLine(rect.Right, rect.Bottom, rect.X, rect.Bottom);
            path.AddLine(rect.X, rect.Bottom, rect.X, rect.Y);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are left out unless WINFORMS
        /// is defined where the call is compiled.
        /// </summary>
        [Conditional("WINFORMS")]
        internal void UpdateDesignModeScene()
        {
            // IsFrameRequested is set before rendering and cleared after it, so a nested call made
            // during the render returns at once instead of rendering again.
            if (IsFrameRequested) return;

            if (updatesSuspended) return;

            IsFrameRequested = true;

            // The two optional callbacks bracket the bitmap render. Either may be null, in which
            // case that step is skipped.
            viewportsDesignTime?.Invoke();

            RenderSceneToBitmap();

            restoreDesignTime?.Invoke();

            IsFrameRequested = false;
        }

        internal bool RenderSceneToBitmap()
        {
            // Returns false without rendering while IsHitTestEnabled is set (BeginInit sets it and
            // EndInit clears it) or when there is no render context, so callers can tell that no
            // bitmap was produced.
            if (IsHitTestEnabled || renderContext == null)
            {
                return false;
            }

            // The context is made current before camera and icon work, because those steps below
            // may issue graphics calls.
            renderContext.MakeCurrent();

            // camera and animation
            bool cameraChanged = false;
            // Each viewport without a camera gets a default one, and every camera is set up
            // against the control height. The UpdateIcons results are ORed together, so a change
            // in any viewport or in the manipulator triggers a single recompile of the UI
            // elements.
            for (int i = 0; i < Viewports.Count; i++)
            {
                Viewport viewport = Viewports[i];
                if (viewport.Camera == null)
                {
                    viewport.Camera = Viewport.CreateDefaultCameraForViewport();
                }

                viewport.SetupViewportCamera(GetHeight(), true);

                cameraChanged |= viewport.UpdateIcons();
            }
            cameraChanged |= Manipulator.UpdateIcons();

            if (cameraChanged)
            {
                // Geometry below this depends on Camera
                CompileUserInterfaceElements();
            }

            if (Viewports.Count > 0)
            {
                UpdateBoundingBox();
            }

            int width = GetWidth();
            int height = GetHeight();
            // The zero-size check comes after the camera setup, and returning here leaves the
            // existing MosaicBitmap in place.
            if (GetHeight() == 0 || GetWidth() == 0)
            {
                return false;
            }

            // The previous bitmap is disposed before it is replaced, which frees its GDI+
            // resources at once rather than at finalization.
            if (MosaicBitmap != null)
            {
                MosaicBitmap.Dispose();
            }

            // Format24bppRgb matches Bpp = 3 in the parameters below. DrawSceneToLockedBitmap
            // divides the stride by that value, so the two must stay in step.
            MosaicBitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            Rectangle rectangle = new Rectangle(0, 0, width, height);

            hasFocus = true;

            BitmapData bitmapData = MosaicBitmap.LockBits(rectangle, ImageLockMode.WriteOnly, MosaicBitmap.PixelFormat);
            var drawSceneParams = new DrawSceneParams()
            {
                DrawScale = 1f,
                LineWeightFactor = 1,
                DrawOverlay = true,
                DesignTime = true,
                SwapBuffer = false,
                Entities = Entities,
                Blocks = Blocks,
                RenderContext = renderContext,
                Bpp = 3,
            };
            // A null texture sends the pixels into bitmapData. Bits are unlocked only after
            // drawing finishes.
            DrawSceneToLockedBitmap(drawSceneParams, 0, 0, width, height, bitmapData, null, true, DrawSceneInternal);
            MosaicBitmap.UnlockBits(bitmapData);
            // The rendered rows are flipped vertically here so that the image is upright in the
            // top-down bitmap.
            MosaicBitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);

            return true;
        }

        internal void DrawSceneToLockedBitmap(DrawSceneParams sceneParams, int x, int y, int width, int height, BitmapData bitmapData, TextureBase texture, bool swapBuffers, RenderContextBase.drawSceneFuncDelegate drawSceneFunc)
        {
            // When sceneParams carries no viewport (as in RenderSceneToBitmap), no viewport is
            // moved and the whole frame is drawn as it is.
            var viewport = (Viewport)sceneParams.Viewport;
            var stride = 0;
            TextureBase targetTexture = null;
            // The stride is converted from bytes to pixels. For example, a 101-pixel-wide 24-bit
            // bitmap has 303 bytes per row, padded by GDI+ to 304, so 304 / 3 = 101.
            if (texture == null)
            {
                stride = bitmapData.Stride / sceneParams.Bpp;
            }
            else
            {
                targetTexture = texture;
            }

            Point cachedLocation = new Point();
            if (viewport != null)
            {
                // The viewport is moved to the bottom edge only for this draw and its location is
                // restored afterwards. For a control 600 high and a viewport 200 high the
                // temporary location is (0,400). UpdateViewFrame recomputes the view from the new
                // location.
                cachedLocation = viewport.Location;
                // Aligns the viewport with the bottom edge of the control
                viewport.Location = new Point(0, GetHeight() - viewport.Size.Height);
                sceneParams.UpdateViewFrame();
            }

            renderContext.DrawOnTextureOrBitmap(targetTexture, null, bitmapData, stride, IsAntiAliasingAvailable, AskForAntiAliasing, ControlData.RealAntialiasingSamples, width, height, drawSceneFunc, sceneParams, swapBuffers, sceneParams.Bpp, false);
            if (viewport != null)
            {
                viewport.Location = cachedLocation;
            }
        }

        /// <summary>
        /// Uses the larger of the two scale ratios, so the image covers the whole area and the
        /// overflow is cropped on both sides equally. For a 400x300 area and a 200x100 image,
        /// scaleX is 2 and scaleY is 3. The image is drawn 600x300 at (-100,0).
        /// </summary>
        internal void DrawImageCentered(int areaWidth, int areaHeight, System.Drawing.Graphics graphics, Image image)
        {
            float scaleToFill;
            float width = image.Width;
            float height = image.Height;
            int halfWidth = areaWidth / 2;
            int halfHeight = areaHeight / 2;
            float scaleX = areaWidth / width;
            float scaleY = areaHeight / height;
            scaleToFill = Math.Max(scaleX, scaleY);
            graphics.DrawImage(image, halfWidth - width / 2 * scaleToFill, halfHeight - height / 2 * scaleToFill, width * scaleToFill, height * scaleToFill);
        }

        /// <summary>
        /// Nothing is rebuilt without a context. Otherwise shadow maps, capture surfaces,
        /// compositing targets and compositing are refreshed in that order.
        /// </summary>
        private void RefreshRenderSurfaces()
        {
            if (renderContext == null)
            {
                return;
            }

            UpdateShadowMaps();

            ResizeCaptureSurfaces();

            ResizeCompositingTargets();

            ResizeCompositing();
        }

        private void SetShadowPolygonOffset(bool enable, bool shadowPass)
        {
            RenderContext.SetupPolygonOffsetForShadow(enable, shadowPass);
        }

        /// <summary>
        /// Builds three label textures: index 0 from PrimaryLabel in the 20-point font, and indexes
        /// 1 and 2 from the secondary and tertiary labels in the 10-point font. Each bitmap is
        /// flipped vertically and disposed once it has been uploaded, and both fonts are disposed
        /// at the end.
        /// </summary>
        private void CreateTextTextures()
        {
            Logger.Instance.Trace(InstanceId, StringTable.lha(873633556));
            renderContext.MakeCurrent();
            TextureList = new TextureBase[3];
            Font largeFont = new Font(StringTable.lha(873633840), 20f);
            Font smallFont = new Font(StringTable.lha(873633840), 10f);

            using (Bitmap image = GetTextImage(PrimaryLabel, largeFont, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.RotateNoneFlipY, true))
            {
                TextureList[0] = renderContext.CreateTexture2D(image);
            }
            using (Bitmap image2 = GetTextImage(SecondaryLabel, smallFont, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.RotateNoneFlipY, true))
            {
                TextureList[1] = renderContext.CreateTexture2D(image2);
            }
            using (Bitmap image3 = GetTextImage(TertiaryLabel, smallFont, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.RotateNoneFlipY, true))
            {
                TextureList[2] = renderContext.CreateTexture2D(image3);
            }
            largeFont.Dispose();
            smallFont.Dispose();
            Logger.Instance.Trace(InstanceId, StringTable.lha(873633650));
        }

        /// <summary>
        ///  <see cref="System.Windows.Forms.Panel.OnResize"/>.
        ///  <para/>
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        protected override void OnResize(EventArgs e)
		{
            // The handler does nothing at all while IsReady() returns true.
            if (IsReady()) return;

            // A resize caused by minimizing only sets IsResizing and leaves the surfaces alone.
            // The next resize clears the flag and stops early if the restored size equals
            // renderSize.
            var form = FindForm();
            if (form != null && (form.WindowState == FormWindowState.Minimized))
            {
                IsResizing = true;
                return;
            }

            if (IsResizing)
            {
                IsResizing = false;
                // renderSize holds the last size that surfaces were rebuilt for; an identical restored
                // size needs no rebuild.
                if (renderSize.Equals(Size))
                {
                    return;
                }
            }

            // The context is resized first, and refreshPending is set so that the sorting step
            // further down can react to it.
            if (renderContext != null)
            {
                renderContext.MakeCurrent();
                renderContext.Resize(Size);
                refreshPending = true;
            }

            ProgressBar.Resize();

            // ResizeViewports must run before renderSize is updated further down, because it uses
            // the old height as the base of its zoom ratio.
            ResizeViewports();

            if (Viewports != null && Viewports.Count != 0)
            {
                RefreshViewports();
                // The post-increment means UpdateSortedEntities runs only while UiTimerTicks is
                // still zero, and only if refreshPending is set. The counter still advances on
                // every resize that has viewports.
                if (UiTimerTicks++ == 0 && refreshPending)
                {
                    UpdateSortedEntities();
                }
            }

            // Sizes of 2 pixels or less are treated as degenerate; no surfaces are rebuilt for
            // them, and renderSize is left unchanged so the next zoom ratio is taken against the last
            // valid size.
            if (GetWidth() > 2 && GetHeight() > 2 && viewports != null)
            {
                for (int i = 0; i < Viewports.Count; i++)
                {
                    var viewport = Viewports[i];

                    // Each camera is set up for the new height. Backgrounds are compiled only when
                    // a context exists.
                    viewport.SetupViewportCamera(GetHeight(), false);

                    if (renderContext != null)
                    {
                        viewport.CompileBackground();
                    }
                }

                // All surfaces are rebuilt for the new size, and renderSize then records that size
                // for the next ratio.
                RefreshRenderSurfaces();

                renderSize = Size;
            }

            // In design mode, or while a pick is pending, the scene is rendered into the bitmap at
            // once. Otherwise the control is invalidated and IsDrawing is set.
            if (IsDesignMode() || IsPickPending)
            {
                if (renderContext != null)
                {
                    ProgressBar.EvaluateVisibility();
                    UpdateDesignModeScene();
                }
            }
            else
            {
                if (renderContext != null)
                {
                    Invalidate();

                    IsDrawing = true;
                }
            }

            // On every resize event the debouncing timer is stopped and StartRefreshTimer is
            // called, as long as both the timer and a context exist.
            if (renderContext != null && debouncingTimer != null)
            {
                debouncingTimer.Stop();
                StartRefreshTimer();
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Sizes of zero or less are skipped. The antialiasing state is passed in so that the
        /// capture surfaces are built with or without it to match.
        /// </summary>
        private void ResizeCaptureSurfaces()
        {
            if (renderContext == null) return;

            if (GetWidth() <= 0 || GetHeight() <= 0) return;

            renderContext.ResizeSurfacesForCapture(Size, ControlData.IsAntiAliasingEnabled());
        }

        /// <summary>
        /// The compositing flags are held in ResizeCount. Setting them refreshes the viewports and
        /// the scene only when there is more than one viewport.
        /// </summary>
        internal int GetCompositingFlags()
        {
            return ResizeCount;
        }

        internal void SetCompositingFlags(int value)
        {
            ResizeCount = value;
            if (Viewports.Count > 1)
            {
                RefreshViewports();

                UpdateScene();
            }
        }

        /// <summary>
        /// Normalize the ratio between the camera size and the viewport size
        /// </summary>
        protected void ResizeViewports()
        {
            // Skips degenerate sizes and a null viewport collection.
            if (GetWidth() <= 2 || GetHeight() <= 2 || viewports == null)
            {
                return;
            }

            // The zoom ratio is the new height divided by the last rebuilt height. With
            // renderSize.Height 400 and a new height of 600 the ratio is 1.5, so a ZoomFactor of 2
            // becomes 3. Viewports of 2 px or less keep their zoom.
            float zoomRatio = (float)GetHeight() / (float)renderSize.Height;
            foreach (Viewport item in Viewports)
            {
                if (item.Size.Width > 2 && item.Size.Height > 2)
                {
                    item.Camera.ZoomFactor *= zoomRatio;
                }
            }
        }

        /// <summary>
        /// A null argument applies the toolbars to every viewport. An empty viewport list does
        /// nothing.
        /// </summary>
        private void ApplyToolBarsToViewports(Viewport viewport)
        {
            if (viewports.Count == 0)
            {
                return;
            }
            if (viewport == null)
            {
                foreach (Viewport item in Viewports)
                {
                    ApplyToolBarsToViewport(item);
                }
                return;
            }
            ApplyToolBarsToViewport(viewport);
        }

        /// <summary>
        /// Every toolbar of the viewport is attached. The progress indicator is attached only when
        /// this is the viewport at its ViewportIndex.
        /// </summary>
        private void ApplyToolBarsToViewport(Viewport viewport)
        {
            foreach (ToolBar item in viewport.ToolBars)
            {
                item.AttachTo(this, viewport);
            }
            if (Viewports[ProgressIndicator.ViewportIndex] == viewport)
            {
                ProgressIndicator.AttachTo(this, viewport);
            }
        }

        /// <summary>
        ///  <see cref="System.Windows.Forms.Control.OnGotFocus"/>.
        ///  <para/>
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        protected override void OnGotFocus(EventArgs e)
        {
            // Sets hasFocus and initializes the 3D mouse. Design mode clears and repaints. At run
            // time the back buffer is painted and swapped only when there are viewports and a
            // context.
            hasFocus = true;

            InitializeMouse3D();

            if (IsDesignMode())
            {
                ClearAndRepaint();
            }
            else if (viewports.Count > 0 && renderContext != null)
            {
                PaintBackBuffer();
                SwapBuffers();
            }

            base.OnGotFocus(e);
        }

        /// <summary>
        ///  <see cref="System.Windows.Forms.Control.OnLostFocus"/>.
        ///  <para/>
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        protected override void OnLostFocus(EventArgs e)
        {
            // In design mode the control is only invalidated. At run time it repaints unless it is
            // being disposed, so the focus-dependent drawing updates.
            hasFocus = false;

            if (IsDesignMode())
            {
                Invalidate();
            }
            else if (!Disposing)
            {
                PaintBackBuffer();
                SwapBuffers();
            }

            // Key and button states are reset only when the control was not interactive.
            // IsInteractive is then cleared every time, so the next focus loss resets the states
            // unless the flag is set again.
            if (!IsInteractive)
            {
                KeyTracker.ResetState();
                InputTracker.ShiftButtonStates();
            }
            IsInteractive = false;

            base.OnLostFocus(e);
        }

        /// <summary>
        /// <see cref="System.Windows.Forms.Control.OnMouseEnter"/>.
        /// <para/>
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            // Adds nothing to the base behavior.
            base.OnMouseEnter(e);
        }

        /// <summary>
        ///  <see cref="System.Windows.Forms.Control.OnMouseLeave"/>.
        ///  <para/>
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        /// <remarks>If we are outside a window of the application nobody would receive the <see cref="System.Windows.Forms.Control.Leave"/> event, so we generate it in the WindowMessageFilter</remarks>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears hover state when the mouse leaves: the view cube's picked entity, hot toolbar
            // buttons of the active viewport, the progress cancel button, and in ZoomWindow mode
            // the magnifying glass. If anything changed, a single repaint is done at the end, and
            // it is skipped while background work is busy.
            base.OnMouseLeave(e);

            bool needsRepaint = false;
            if (Viewports.Count > 0)
            {
                var viewCubeIcon = ((Viewport)GetActiveViewport()).ViewCubeIcon;
                if (viewCubeIcon != null && viewCubeIcon.Visible && viewCubeIcon.PickedEntity != null)
                {
                    viewCubeIcon.PickedEntity = null;
                    needsRepaint = true;
                }
                foreach (ToolBar item in ((Viewport)GetActiveViewport()).ToolBars)
                {
                    if (item.Visible)
                    {
                        foreach (ToolBarButton item2 in item.Buttons)
                        {
                            if (item2.GetState() == ToolBarButton.ToolBarButtonState.Hot)
                            {
                                item2.SetState(ToolBarButton.ToolBarButtonState.Normal);
                                needsRepaint = true;
                            }
                        }
                    }
                }
                if (ProgressBar != null && ProgressBar.IsShown() && ProgressBar.CancelButton.Visible && ProgressIndicator.CancelButton.GetState() == ToolBarButton.ToolBarButtonState.Hot)
                {
                    ProgressIndicator.CancelButton.SetState(ToolBarButton.ToolBarButtonState.Normal);
                    needsRepaint = true;
                }
            }
            if (ActionMode == actionType.ZoomWindow)
            {
                MagnifyingGlass.SetHidden(true);
                needsRepaint = true;
            }
            if (needsRepaint && !IsBackgroundBusy)
            {
                PaintBackBuffer();
                SwapBuffers();
            }
        }

        /// <summary>
        /// Raises WorkProgressHandler only when a handler is subscribed.
        /// </summary>
        protected void FireProgressChanged(devDept.WorkUnit.ProgressChangedEventArgs e)
        {
            if (WorkProgressHandler != null)
            {
                WorkProgressHandler(this, e);
            }
        }

        /// <summary>
        /// Saves the current action mode and the cursor returned by SetCursorForType(Wait) into
        /// HitTestState, then disables the action mode. It optionally clears the workspace before
        /// the save or open.
        /// </summary>
        void IWorkspaceInternal.PreSaveOpenFile(bool clear)
        {
            HitTestState = new ActionState()
            {
                ActionModeState = ActionMode,
                CursorContainerState = SetCursorForType(cursorType.Wait),
            };

            ActionMode = actionType.None;

            if (clear)
            {
                Clear();
            }
        }

        void IWorkspaceInternal.PostSaveOpenFile()
        {
            // Reads the values stored by PreSaveOpenFile, so it must follow that call.
            // HitTestState is nulled afterwards, so each Pre call pairs with exactly one Post
            // call.
            SetCursorFromContainer(HitTestState.CursorContainerState.Value);
            ActionMode = HitTestState.ActionModeState.Value;

            HitTestState = null;
        }

        /// <summary>
        /// Computes the global bounding box of the given entity collection.
        /// </summary>
        /// <param name="entList"></param>
        /// <param name="globalMin"></param>
        /// <param name="globalMax"></param>
        public static void EvaluateBoundingBox(ICollection<Entity> entList, out Point3D globalMin, out Point3D globalMax)
        {
            // The running extremes start inverted, so the first entity sets them. An empty
            // collection leaves min at MaxValue and max at MinValue. For boxes (0,0,0)-(1,1,1) and
            // (-2,0.5,0)-(0.5,3,2), the result is min (-2,0,0) and max (1,3,2).
            globalMin = Point3D.MaxValue;
            globalMax = Point3D.MinValue;
            foreach (Entity ent in entList)
            {
                if (ent.BoxMin.X < globalMin.X)
                    globalMin.X = ent.BoxMin.X;
                if (ent.BoxMax.X > globalMax.X)
                    globalMax.X = ent.BoxMax.X;

                if (ent.BoxMin.Y < globalMin.Y)
                    globalMin.Y = ent.BoxMin.Y;
                if (ent.BoxMax.Y > globalMax.Y)
                    globalMax.Y = ent.BoxMax.Y;

                if (ent.BoxMin.Z < globalMin.Z)
                    globalMin.Z = ent.BoxMin.Z;
                if (ent.BoxMax.Z > globalMax.Z)
                    globalMax.Z = ent.BoxMax.Z;
            }
        }

        /// <summary>
        /// Control Initialization
        /// </summary>
        public override void BeginInit()
        {
            // IsHitTestEnabled stays true between BeginInit and EndInit, which keeps
            // RenderSceneToBitmap from rendering during designer initialization.
            IsHitTestEnabled = true;
        }

        /// <summary>
        /// Control finished its initialization
        /// </summary>
        public override void EndInit()
        {
            // Clearing the flag before the design scene is updated lets the first design-time
            // frame render.
            IsHitTestEnabled = false;
            UpdateDesignModeScene();
        }

        /// <summary>
        ///Setup forwarding the mouse3D events.
        /// </summary>
        internal void UpdateMouse3DSubscriptions()
        {
            // The handlers are removed first so that repeated calls never attach them twice;
            // removing a handler that is not attached has no effect. They are attached again only
            // while Enabled is true.
            Mouse3DMove -= OnMouse3DMove;
            Mouse3DButtonDown -= OnMouse3DButtonDown;
            Mouse3DButtonUp -= OnMouse3DButtonUp;

            if (Enabled)
            {
                Mouse3DMove += OnMouse3DMove;
                Mouse3DButtonDown += OnMouse3DButtonDown;
                Mouse3DButtonUp += OnMouse3DButtonUp;
            }
        }

		/// <summary>
		/// Returns the default colors used for selection box and polygon
		/// </summary>
		/// <returns></returns>
		private static SelectionBoxColorsSettings CreateDefaultSelectionBoxColors()
        {
            // The WinForms designer finds the ShouldSerialize and Reset methods below by their
            // names. They compare against, or restore, a freshly built default.
            return new SelectionBoxColorsSettings();
        }

        /// <summary>
        /// Gets or sets the colors used to draw the selection box and polygon.
        /// </summary>
        /// <value>The colors used to draw the selection box and polygon.</value>
        [Category("Workspace - Selection")]
        [Description("The colors used to draw the selection box and polygon.")]
        public SelectionBoxColorsSettings SelectionBoxColors
        {
            // Forwards to SelectionBoxColors2, which holds the value.
            get { return SelectionBoxColors2; }
            set { SelectionBoxColors2 = value; }
        }

        private bool ShouldSerializeSelectionBoxColors()
        {
            return SelectionBoxColors.ShouldSerialize(CreateDefaultSelectionBoxColors());
        }

        private void ResetSelectionBoxColors()
        {
            SelectionBoxColors = CreateDefaultSelectionBoxColors();
        }

        internal double GetEntityScale()
        {
            return SelectionScale;
        }

        internal void SetEntityScale(double scale)
        {
            // Work happens only when the scale actually changes. Then the faces of every Solid and
            // Mesh are cleared, both in the active entities and inside every block.
            if (scale != SelectionScale)
            {
                SelectionScale = scale;

                ClearSolidAndMeshFaces(GetActiveEntities());

                foreach (Block item in GetAllBlocks())
                {
                    ClearSolidAndMeshFaces(item.Entities);
                }
            }
        }

        private static void ClearSolidAndMeshFaces(IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                // Entities that are neither Solid nor Mesh are left alone, and null Faces
                // collections are skipped.
                if (entity is Solid)
                {
                    if (((Solid)entity).Faces != null) { ((Solid)entity).Faces.Clear(); }
                }
                else if (entity is Mesh)
                {
                    if (((Mesh)entity).Faces != null) { ((Mesh)entity).Faces.Clear(); }
                }
            }
        }

        /// <summary>
        /// Returns the default magnifying glass settings
        /// </summary>
        /// <returns></returns>
        private static MagnifyingGlassSettings CreateDefaultMagnifyingGlassSettings()
        {
            return new MagnifyingGlassSettings();
        }

        /// <summary>
        /// Gets or sets the magnifying glass settings.
        /// </summary>
        /// <value>The magnifying glass settings.</value>
        [Category("Workspace")]
        [Description("The colors used to draw the selection box and polygon.")]
        public MagnifyingGlassSettings MagnifyingGlass
        {
            // Forwards to MagnifyingGlass2, which holds the value.
            get { return MagnifyingGlass2; }
            set { MagnifyingGlass2 = value; }
        }

        private bool ShouldSerializeMagnifyingGlass()
        {
            return MagnifyingGlass.ShouldSerialize(CreateDefaultMagnifyingGlassSettings());
        }

        private void ResetMagnifyingGlass()
        {
            MagnifyingGlass = CreateDefaultMagnifyingGlassSettings();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use frame buffer object to do off screen rendering.
        /// Can improve performance.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseFrameBufferObject
        {
            get { return ControlData.useFrameBufferObject; }
            set
            {
                // Without a context the value is only stored. With one, the shadow maps are
                // cleared, the capture surfaces are resized and the shadow maps are rebuilt, so
                // the surfaces match the new mode.
                ControlData.useFrameBufferObject = value;

                if (renderContext != null)
                {
                    renderContext.MakeCurrent();

                    renderContext.ClearShadowMaps();

                    ResizeCaptureSurfaces();

                    UpdateShadowMaps();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseShaders
        {
            get
            {
                // On Direct3D the getter always returns true and the setter ignores the value.
                if (renderContext != null && renderContext.IsDirect3D)
                {
                    return true;
                }
                return ControlData.UseShaders;
            }
            set
            {
                if (renderContext != null && renderContext.IsDirect3D)
				{
					return;
				}

				// The old value is captured so that transitions can be detected. Shadow maps are
				// cleared only on a change. A change from false to true sets up shaders (when
				// supported) and sets every compositing flag bit. Setting false always resets
				// shaders and frees compositing. Entities are reloaded whenever a context exists.
				bool useShaders = ControlData.UseShaders;
                ControlData.UseShaders = value;

                if (renderContext != null)
                {
                    renderContext.MakeCurrent();

                    if (useShaders != value)
                    {
                        renderContext.ClearShadowMaps();
                    }

                    if (value)
                    {
                        if (!useShaders)
                        {
                            if (renderContext.ShadersSupported)
                            {
                                SetupShaders(true);
                            }

                            // signal to recompute everything
                            renderContext.compositingAvailabilityFlags = int.MaxValue;
                        }
                    }
                    else
                    {
                        ResetShaders();
                        FreeCompositingObjects();
                    }

                    ReloadEntities();
                }
            }
        }

        internal void SetupShaders(bool reloadEntities)
        {
            // Reflection textures are created before the standard and blur shaders when planar
            // reflections are on.
            if (renderContext.ShadersSupported)
            {
                try
                {
                    if (RenderedDisplaySettings.PlanarReflections)
                    {
                        UpdateViewportReflections();
                    }
                    renderContext.InitStandardShaders(RenderedDisplaySettings.RealisticShadowQuality, ref StandardShaders, renderContext.ActiveLights);
                    renderContext.InitBlurShader();
                }
                catch (GraphicsException)
                {
                    // A GraphicsException during setup turns off the high-quality main switch and
                    // releases all shaders instead of letting the exception propagate.
                    ControlData.ShadersHqrMainSwitch = false;
                    ResetShaders();
                }
                // If no technique is active after this, HallOfFame is selected so that drawing
                // still has a shader.
                if (renderContext.CurrentShaderTechnique == null)
                {
                    renderContext.SetShader(shaderType.HallOfFame, null, true);
                }
            }

            // Entities are reloaded when requested, even when shaders are not supported.
            if (reloadEntities)
            {
                ReloadEntities();
            }
        }

        internal void UpdateViewportReflections()
        {
            if (renderContext == null) return;

            renderContext.MakeCurrent();

            // Reflection textures are created for every viewport. Unlike UpdateViewportReflection,
            // this method does not check ShadersSupported.
            for (int i = 0; i < Viewports.Count; i++)
            {
                var viewport = Viewports[i];

                viewport.CreateReflectionTextures();
            }
        }

        internal void UpdateViewportReflection(Viewport viewport)
        {
            if (renderContext == null) return;

            if (!renderContext.ShadersSupported) return;

            renderContext.MakeCurrent();

            viewport.CreateReflectionTextures();
        }

        private void FreeCompositingObjects()
        {
            renderContext.FreeCompositingObjects();
        }

        /// <summary>
        /// Nothing happens when the viewport collection is null. Otherwise reflection textures are
        /// cleaned up per viewport. On Direct3D the reflection shaders are disposed through the
        /// first viewport only. The standard shaders are then released and both shader selections
        /// are cleared.
        /// </summary>
        private void ResetShaders()
        {
            if (viewports == null) { return; }

            for (int i = 0; i < Viewports.Count; i++)
            {
                var viewport = Viewports[i];

                viewport.CleanUpReflectionTextures();
            }
            if (renderContext.IsDirect3D && Viewports.Count > 0)
            {
                var viewport = Viewports[0];
                var shaderList = viewport.DisposeReflectionShaders();
                renderContext.CleanUpShaders(ref shaderList);
            }
            renderContext.CleanUpShaders(ref StandardShaders);

            renderContext.SetShader(shaderType.None, null, false);
            renderContext.SetShaders(null, false, null);
        }

        /// <summary>
        /// Gets or sets the AttributeReferences visibility mode.
        /// </summary>
        [Category("Workspace")]
        [Description("Gets or sets the AttributeReferences visibility mode.")]
        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode
        {
            // Forwards to the attached document. FirstThenUndefined is the default that the
            // ShouldSerialize and Reset methods below use.
            get { return attachedDocument.AttributeReferenceVisibilityMode; }
            set { attachedDocument.AttributeReferenceVisibilityMode = value; }
        }
        private bool ShouldSerializeAttributeReferenceVisibilityMode()
        {
            return AttributeReferenceVisibilityMode != attributeReferenceVisibilityType.FirstThenUndefined;
        }

        private void ResetAttributeReferenceVisibilityMode()
        {
            AttributeReferenceVisibilityMode = attributeReferenceVisibilityType.FirstThenUndefined;
        }

        internal void SynchronizeBlockAttributes()
        {
            // Synchronizes the top-level entities, then the entities of every block, then, when
            // this workspace is a Drawing, the entities of every sheet.
            SynchronizeBlockAttributes(Blocks, Entities);

            foreach(var block in Blocks)
            {
                SynchronizeBlockAttributes(Blocks, block.Entities);
            }

            if (this is Drawing drawing)
			{
				foreach (Sheet sheet in drawing.Sheets)
				{
					SynchronizeBlockAttributes(Blocks, sheet.Entities);
				}
			}
        }

        internal static void SynchronizeBlockAttributes(BlockKeyedCollection blocks, IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] is BlockReference)
                {
                    var blockRef = (BlockReference)entities[i];
                    // For each attribute reference flagged needsSynchronization, the first
                    // Attribute in the referenced block whose Tag equals the dictionary key is
                    // used. When no such attribute exists, the reference is left unchanged.
                    foreach(KeyValuePair<string, AttributeReference> kv in blockRef.Attributes)
                    {
                        var attRef = kv.Value;
						if (attRef.needsSynchronization)
						{
							var att = blocks[blockRef.BlockName].Entities.FirstOrDefault(m => m is Eyeshot.Entities.Attribute && ((Eyeshot.Entities.Attribute)m).Tag == kv.Key);
							if (att != null)
							{
								attRef.SynchronizeAttributes((Eyeshot.Entities.Attribute)att);
							}
						}
					}
                }
            }
        }

        /// <summary>
        /// Both methods return null here, so AddDefaultToolBar and the button helpers do nothing
        /// unless an override returns a toolbar.
        /// </summary>
        internal virtual ToolBar GetViewportToolBar(Viewport viewport)
        {
            return null;
        }

        internal virtual ToolBar GetDefaultToolBar()
        {
            return null;
        }
        internal void AddDefaultToolBar(Viewport viewport)
        {
            var toolBar = GetDefaultToolBar();
            if (toolBar == null)
            {
                return;
            }
            // A viewport without toolbars gets a one-element array. Otherwise the default toolbar
            // is inserted at index 1, and only when GetViewportToolBar finds none, so repeated
            // calls add no duplicates.
            if (viewport.ToolBars == null || viewport.ToolBars.Length == 0)
            {
                viewport.ToolBars = new ToolBar[1]
                {
                    toolBar
                };
            }
            else if (GetViewportToolBar(viewport) == null)
            {
                List<ToolBar> list = viewport.ToolBars.ToList();
                list.Insert(1, toolBar);
                viewport.ToolBars = list.ToArray();
            }
            // A newly added toolbar starts with Start shown and Pause hidden.
            SetToolBarButtonVisibility(viewport, true);
        }

        internal void SetToolBarButtonVisibility(Viewport viewport, bool showStart)
        {
            ToolBar toolBar = GetViewportToolBar(viewport);
            if (toolBar != null)
            {
                // Only the first Start and the first Pause button are toggled: Start follows
                // showStart and Pause gets the opposite value.
                ToolBarButton[] buttonsArray = toolBar.Buttons.ToArray();
                ToolBarButton toolBarButton = buttonsArray.FirstOrDefault((ToolBarButton m) => m is StartToolBarButton);
                if (toolBarButton != null)
                {
                    toolBarButton.Visible = showStart;
                }
                ToolBarButton toolBarButton2 = buttonsArray.FirstOrDefault((ToolBarButton m) => m is PauseToolBarButton);
                if (toolBarButton2 != null)
                {
                    toolBarButton2.Visible = !showStart;
                }
            }
        }

        private protected void SetToolBarButtonsEnabled(Viewport viewport, bool enabled)
        {
            ToolBar toolBar = GetViewportToolBar(viewport);
            if (toolBar != null)
            {
                // Pause buttons get the inverse of enabled, and every other button follows it, so
                // Pause is usable exactly when the rest are not.
                foreach (ToolBarButton button in toolBar.Buttons)
                {
                    if (button is PauseToolBarButton)
                    {
                        button.Enabled = !enabled;
                    }
                    else
                    {
                        button.Enabled = enabled;
                    }
                }
            }
        }
    }
}
