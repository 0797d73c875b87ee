/*
 * Holds the workspace's paint, resize, focus and mouse-leave handling, off-screen rendering of the
 * scene into a bitmap, and the switches for shaders and frame buffer objects. OnPaint calls
 * RenderScene and then CheckOpenGLError. That check either falls back to rendering without
 * ShadersHqrMainSwitch or throws, and OnPaint turns a throw into a paint error that suspends
 * painting. A resize flows through ResizeViewports, per-viewport Setup and RefreshRenderState.
 * renderSize keeps the last rendered size, and later zoom scaling is measured against it. Graphics
 * work is skipped when glControl is null and in several places is preceded by MakeCurrent; static
 * helpers cover bounding boxes, GDI+ shapes and design-mode flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using Matrix = System.Drawing.Drawing2D.Matrix;
using System.Drawing.Imaging;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Diagnostic;
using OpenGL;
using Brushes = System.Windows.Media.Brushes;
using DrawingBrush = System.Windows.Media.DrawingBrush;
using EdgeMode = System.Windows.Media.EdgeMode;
using GeometryDrawing = System.Windows.Media.GeometryDrawing;
using GeometryGroup = System.Windows.Media.GeometryGroup;
using PathGeometry = System.Windows.Media.PathGeometry;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Provides a 3D design canvas for visualization and manipulation of 3D entities such as 3D solids, 3D meshes, curves, points and lights. 
    /// </summary>
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Saves the current action mode, and the cursor returned by ApplyCursorType while it
        /// switches to the wait cursor, into ViewStateInfo. PostSaveOpenFile reads this state back,
        /// so the two must be called as a pair and in this order.
        /// </summary>
        void IWorkspaceInternal.PreSaveOpenFile(bool clear)
        {
            ViewStateInfo = new SavedCursorState
            {
                PreviousActionMode = ActionMode,
                PreviousCursor = ApplyCursorType(cursorType.Wait)
            };
            // The action mode is reset only after it has been captured above; otherwise the
            // restore in PostSaveOpenFile would bring back None.
            ActionMode = actionType.None;

            if (clear)
                Clear();
        }
        /// <summary>
        /// Restores the cursor and action mode captured by PreSaveOpenFile, then drops the saved
        /// state so the next Pre/Post pair starts fresh.
        /// </summary>
        void IWorkspaceInternal.PostSaveOpenFile()
        {
            RestoreCursors(ViewStateInfo.PreviousCursor.Value);
            ActionMode = ViewStateInfo.PreviousActionMode.Value;
            ViewStateInfo = null;
        }

        /// <summary>
        /// Evaluate a BoundingBox that contains all the Entity instance passed as parameter.
        /// </summary>
        /// <param name="entList">Collection of entities to consider</param>
        /// <param name="globalMin">Min Point of the BoundingBox</param>
        /// <param name="globalMax">Max Point of the BoundingBox</param>
        /// <remarks>
        /// Note to callers: This method is static. Entities layout or BoundingBox will not be changed.
        /// </remarks>
        public static void EvaluateBoundingBox(ICollection<Entity> entList, out Point3D globalMin, out Point3D globalMax)
        {
            // Starting min at the largest value and max at the smallest lets the first entity set
            // every component. With an empty collection the outputs stay inverted, min above max,
            // which a caller can check for.
            globalMin = Point3D.MaxValue;
            globalMax = Point3D.MinValue;

            // iterating over all entities to find the minimum and maximum x,y values
            foreach (Entity en in entList)
            {
                // Each axis is compared independently, so the result is the axis-aligned union of
                // the entities' stored boxes: boxes (0,0,0)-(1,1,1) and (-2,3,0)-(0,4,5) give
                // (-2,0,0)-(1,4,5).
                if(en.BoxMin.X < globalMin.X)
                    globalMin.X = en.BoxMin.X;
                if (en.BoxMax.X > globalMax.X)
                    globalMax.X = en.BoxMax.X;
                if (en.BoxMin.Y < globalMin.Y)
                    globalMin.Y = en.BoxMin.Y;
                if (en.BoxMax.Y > globalMax.Y)
                    globalMax.Y = en.BoxMax.Y;
                if (en.BoxMin.Z < globalMin.Z)
                    globalMin.Z = en.BoxMin.Z;
                if (en.BoxMax.Z > globalMax.Z)
                    globalMax.Z = en.BoxMax.Z;
            }
        }

        /// <summary>
        /// Performs the actual painting of the workspace when such is painted on the screen.
        /// To invalidate the workspace call Invalidate() instead.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void OnPaint()
        {
            // A stopwatch gap longer than 1.5 s means painting was idle, so the frame count and
            // timer restart before this frame and the idle time does not drag down the next fps
            // value.
            if (sw.ElapsedMilliseconds > 1500)
            {
                frames = 0;
                sw.Restart();
            }
            // try to draw it
            try
            {
                // Renders with the viewport at activeViewportIndex, or with null when that index
                // is negative; the positional flags are passed to RenderScene unchanged.
                RenderScene(activeViewportIndex >= 0 ? Viewports2[activeViewportIndex] : null, 1, GetScaleFactor2(), System.Drawing.RectangleF.Empty, true, true, false, false, false, null, false);

                // Checked right after rendering, so an OpenGL error raised during this frame is
                // either recovered from or thrown into the catch below.
                CheckOpenGLError();
            }
            catch (Exception e)
            { // something went wrong
                // set the flag
                SetPaintErrorMessage(e.ToString());
                // check if an error event handler has been specified
                if (ErrorOccurred != null)
                    ErrorOccurred(this, new ErrorOccurredEventArgs(e.ToString(), e.StackTrace, glControl.GraphicsDataWithError));
            }
            // Counted even when rendering failed, so fps reflects paint calls rather than
            // successful frames.
            frames++;
            // calculate fps every second
            if (sw.ElapsedMilliseconds > 1000)
            {// update fps every second
                sw.Stop();
                // Average frames per second over the elapsed window: 45 frames over 1200 ms gives
                // 45 / 1.2 = 37.5.
                fps = frames / (float)(sw.ElapsedMilliseconds / 1000f);
                frames = 0;
                sw.Restart();
            }
        }

        /// <summary>
        /// Draws a translucent white track 11 px tall at startPoint, then a green gradient fill and
        /// outline. Their length is pathWidth scaled by width / maxWidth in integer arithmetic:
        /// pathWidth 200, width 30 and maxWidth 100 give 60 px. A maxWidth of zero throws
        /// DivideByZeroException.
        /// </summary>
        private static void DrawProgressBar(System.Windows.Forms.PaintEventArgs e, int height, int width, int maxWidth, int startPoint, int pathWidth)
        {
            // The track is pathWidth + 2 wide and starts one pixel before the fill, leaving a
            // one-pixel margin around the 9 px tall fill drawn at height + 3.
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(140, Color.White)), startPoint + 1, height + 2, pathWidth + 2, 11);
            e.Graphics.FillRectangle(new LinearGradientBrush(new System.Drawing.Point(startPoint + 1, 0), new System.Drawing.Point(startPoint + (pathWidth * 2), 0), Color.FromArgb(220, Color.Green), Color.FromArgb(220, Color.LawnGreen)), startPoint + 2, height + 3, pathWidth * width / maxWidth, 9);
            e.Graphics.DrawRectangle(new Pen(Color.FromArgb(240, Color.Green)), startPoint + 2, height + 3, pathWidth * width / maxWidth - 1, 8);
        }

        /// <summary>
        /// Builds a small arrow outline in a local shape 5 units wide and 10 tall, then places its
        /// origin at the bottom-right of the measured text box, 4 px above its bottom.
        /// </summary>
        private static void DrawArrowLabel(System.Windows.Forms.PaintEventArgs e, int height, int width, string text, Font font)
        {
            // create the outline of the arrow
            GraphicsPath gp = new GraphicsPath();

            gp.AddLine(0, 0, 5, 0);
            gp.AddLine(5, 2, 2, 2.05f);
            gp.AddLine(2.05f, 2, 2.05f, 10);
            gp.AddLine(2.05f, 10, 0, 10);
            gp.AddLine(0, 10, 0, 0);
            gp.CloseFigure();

            // The text is measured with the same font the caller uses for it, so the arrow's
            // placement follows the text's size.
            SizeF tsz = e.Graphics.MeasureString(text, font);

            // Matrix operations prepend by default, so points are scaled by 1.5 first, then
            // rotated 225 degrees, then translated. The shape's origin therefore lands at (width +
            // text width, height + text height - 4).
            Matrix m = new Matrix();
            m.Translate(width + tsz.Width, height + tsz.Height - 4);
            m.Rotate(225);
            m.Scale(1.5f, 1.5f);

            // rotate/translate it
            gp.Transform(m);

            // fill and stroke it
            e.Graphics.FillPath(new LinearGradientBrush(new System.Drawing.Point(0, height + (int)tsz.Height - 2), new System.Drawing.Point(0, height - 6), Color.Green, Color.LawnGreen), gp);
            e.Graphics.DrawPath(new Pen(Color.DarkGreen), gp);
        }

        /// <summary>
        /// Check if any OpenGL error has occurred.
        /// </summary>
        internal void CheckOpenGLError()
        {
            // OpenGL error polling does not apply to the Direct3D back end, so the method returns
            // before calling gl.GetError.
            if (glControl.IsDirect3D)
                return;

            // gl.GetError returns and clears one pending error code; zero means no error.
            int error = gl.GetError();

            if (error != 0)
            {
                // With shaders available the error is treated as recoverable, without throwing:
                // ShadersHqrMainSwitch is turned off, frame buffers are rebuilt, shaders and
                // compositing buffers are released, and a repaint is requested.
                if (glControl.ShadersSupported)
                {
                    graphicsOptions.ShadersHqrMainSwitch = false;
                    UpdateFramebufferObjects();
                    ReleaseShaders();
                    FreeCompositingBuffers();
                    Invalidate();
                    return;
                }

                // device is now unusable, set error state
                throw new EyeshotException(glControl.GetErrorString(error));
            }
        }

        /// <summary>
        /// Marks the workspace as in error, stores the message in lastErrorMsg and logs it at error
        /// level with no exception attached.
        /// </summary>
        internal void SetErrorMessage(string msg)
        {
            SetErrorFlag(true);
            lastErrorMsg = msg;
            LogByLevel(msg, TraceLevel.Error, null);
        }

        internal void SetErrorMessage(Exception exception)
        {
            // get always the real exception
            var easyTransformException = devDept.Geometry.Utility.GetRealException(exception);
            // Only the Message of the exception returned by GetRealException is kept; its type and
            // stack trace are not recorded.
            SetErrorMessage(easyTransformException.Message);
        }

        /// <summary>
        /// The value goes into IsHovering, and paint suspension is then recomputed from
        /// IsErrorInPaint rather than from the value passed in.
        /// </summary>
        void SetErrorFlag(bool value)
        {
            IsHovering = value;
            RefreshErrorState();
        }

        void RefreshErrorState()
        {
            SetPaintSuspended(IsErrorInPaint());
        }

        /// <summary>
        /// Called from OnPaint's catch block: it suspends painting through SetPaintErrorState and
        /// shows the full exception text as the status message.
        /// </summary>
        internal void SetPaintErrorMessage(string msg)
        {
            SetPaintErrorState(true);
            StatusMessage = msg;
        }

        /// <summary>
        /// Clearing the state also drops glControl.GraphicsDataWithError, the data OnPaint hands to
        /// ErrorOccurred handlers, so a later report does not carry data from an earlier failure.
        /// </summary>
        void SetPaintErrorState(bool value)
        {
            graphicsOptions.errorInPaint = value;
            if (!value && glControl != null)
            {
                glControl.GraphicsDataWithError = null;
            }
            SetPaintSuspended(value);
        }

        /// <summary>
        /// Each corner arc has diameter rad * 2 and sweeps 90 degrees, going clockwise from 180 at
        /// the top-left. For r = (0, 0, 100, 50) and rad 10, the top-left arc fits the box (0, 0,
        /// 20, 20) and the top-right arc fits (80, 0, 20, 20).
        /// </summary>
        System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(Rectangle r, int rad)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddArc(r.X, r.Y, rad * 2, rad * 2, 180, 90); // top left
            path.AddLine(r.X + rad, r.Y, r.Right - rad * 2, r.Y); // top
            path.AddArc(r.X + r.Width - rad * 2, r.Y, rad * 2, rad * 2, 270, 90); // top right
            path.AddLine(r.Right, r.Y + rad * 2, r.Right, r.Y + r.Height - rad * 2); // right
            path.AddArc(r.X + r.Width - rad * 2, r.Y + r.Height - rad * 2, rad * 2, rad * 2, 0, 90); // bottom right
            path.AddLine(r.Right - rad * 2, r.Bottom, r.X + rad * 2, r.Bottom); // bottom
            path.AddArc(r.X, r.Bottom - rad * 2, rad * 2, rad * 2, 90, 90); // bottom left
            path.AddLine(r.X, r.Bottom - rad * 2, r.X, r.Y + rad * 2); // left
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Outlines a fixed tab 80 px wide and 20 px tall at the top-left, with the full-width body
        /// below it. GraphicsPath joins consecutive segments, so for r = (0, 0, 200, 100) the
        /// outline runs (0,0), (80,0), (80,20), (200,20), (200,100), (0,100).
        /// </summary>
        System.Drawing.Drawing2D.GraphicsPath CreateTabOutlinePath(Rectangle r, int rad)
        {
            int secondRectangleWidt = 80;
            int secondRectangleHeight = 20;
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLine(r.X, r.Y, r.X + secondRectangleWidt, r.Y);
            path.AddLine(r.X + secondRectangleWidt, r.Y, r.X + secondRectangleWidt, r.Y + secondRectangleHeight);
            path.AddLine(r.Right, r.Y + secondRectangleHeight, r.Right, r.Y + r.Height);
            path.AddLine(r.Right, r.Bottom, r.X, r.Bottom);
            path.AddLine(r.X, r.Bottom, r.X, r.Y);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method from builds where WINFORMS
        /// is not defined.
        /// </summary>
        [Conditional("WINFORMS")]
        internal void UpdateDesignModeScene()
        {
            // designTimeRenderingEnabled blocks re-entry while the design-time image is rendered
            // and is cleared at the end.
            if (designTimeRenderingEnabled)
                return;

            if (IsDesignTimeMode)
                return;

            designTimeRenderingEnabled = true;

            // The two callbacks bracket the off-screen render: DesignTimeProvider runs before it
            // and DesignTimeProviderBackup after it.
            if (DesignTimeProvider != null)
                DesignTimeProvider();

            RenderOffscreenBitmap();

            if (DesignTimeProviderBackup != null)
                DesignTimeProviderBackup();

            designTimeRenderingEnabled = false;
        }

        /// <summary>
        /// Renders every viewport into a new off-screen bmp: it prepares cameras, updates bounds,
        /// draws into the locked bitmap bits, then flips the rows. Returns false during
        /// initialization, without a graphics control, or when either control dimension is zero.
        /// </summary>
        internal bool RenderOffscreenBitmap()
        {
            if (init || glControl == null) return false;


            glControl.MakeCurrent();

            bool dirty = false;

            for (int i = 0; i < Viewports2.Count; i++)
            {
                Viewport vp = Viewports2[i];

                // A viewport without a camera gets a default one, so the Setup and SetupCamera
                // calls that follow have a camera to work with.
                if (vp.Camera == null)
                    vp.Camera = Viewport.CreateDefaultCamera();

                vp.Setup(ControlHeight(), true);

                // dirty records whether any viewport camera, or the active manipulator's camera,
                // reported a change. User interface elements are recompiled once, after all of
                // them are set up.
                dirty |= vp.SetupCamera();
            }
            dirty |= ActiveManipulator.SetupCamera();

            if (dirty)
                CompileUserInterfaceElements();

            if (Viewports2.Count > 0)
                UpdateBoundingBox();

            int width = ControlWidth();
            int height = ControlHeight();

            // This size check comes after the camera and bounding-box updates, so those still run
            // for a zero-sized control even though nothing is drawn.
            if (ControlHeight() == 0 || ControlWidth() == 0)
                return false;

            // Each call allocates a new bitmap at the current size, so the previous one is
            // disposed first.
            if (bmp != null) bmp.Dispose();
            // Professional graphics gets 32 bpp with alpha, otherwise 24 bpp RGB. The Bpp passed
            // below (4 or 3) must match this choice because it turns the stride into a pixel
            // width.
            bmp = new Bitmap(width, height, IsProfessionalGraphicsAvailable() ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);

            Rectangle rect = new Rectangle(0, 0, width, height);
            hasFocus = true;

            // Locked write-only because the render writes raw pixels into bmp_data and the old
            // contents are never read.
            BitmapData bmp_data = bmp.LockBits(rect, ImageLockMode.WriteOnly, bmp.PixelFormat);

            DrawSceneToBitmap(new DrawSceneParams
            {
                DrawScale = 1,
                LineWeightFactor = 1,
                DrawOverlay = true,
                DesignTime = true,
                SwapBuffer = false,
                Entities = Entities,
                Blocks = Blocks,
                RenderContext = glControl,
                Bpp = IsProfessionalGraphicsAvailable() ? 4 : 3
            }, 0, 0, width, height, bmp_data, null, true, RenderScene);

            bmp.UnlockBits(bmp_data);
            // Rotate180FlipX amounts to a vertical flip; it turns the bottom-up row order of
            // OpenGL readback into the top-down order a Bitmap uses.
            bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

            return true;
        }

        /// <summary>
        /// Moves the scene's viewport, if any, to the bottom of the control and renders through
        /// DrawOnTextureOrBitmap into either the destination texture or the bitmap data. The
        /// viewport's location is restored afterwards.
        /// </summary>
        internal void DrawSceneToBitmap(DrawSceneParams sceneParams, int x, int y, int width, int height, BitmapData bmpData, TextureBase destinationTexture, bool swapBuffer, RenderContextBase.drawSceneFuncDelegate drawSceneFunction)
        {
            Viewport vp = (Viewport)sceneParams.Viewport;

            int autoSetWidth = 0;
            TextureBase targetTexture = null;

            // For a bitmap, the row length in pixels comes from the stride: a 101 px wide 24 bpp
            // bitmap has stride 304, and 304 / 3 = 101. For a texture the width stays 0 and the
            // texture is passed instead.
            if (destinationTexture == null)
                autoSetWidth = bmpData.Stride / sceneParams.Bpp;
            else
                targetTexture = destinationTexture;

            Point vpPosOld = new Point();
            if (vp != null)
            {
                vpPosOld = vp.Location;

                // y = ControlHeight - viewport height puts the viewport flush with the control's
                // bottom edge; UpdateViewFrame is called after the move so it sees the new
                // location.
                vp.Location = new Point(0, ControlHeight() - vp.Size.Height);

                sceneParams.UpdateViewFrame();
            }

            ((devDept.Graphics.RenderContext)glControl).DrawOnTextureOrBitmap(targetTexture, null, bmpData, autoSetWidth, IsAntiAliasingAvailable, AskForAntiAliasing, graphicsOptions.RealAntialiasingSamples, width, height, drawSceneFunction,
                                            sceneParams, swapBuffer, sceneParams.Bpp, false);

            if (vp != null)
            {
                // The saved location is put back so the on-screen layout is unchanged after the
                // capture.
                vp.Location = vpPosOld;
            }
        }

        internal void DrawImageScaledToFit(int width, int height, System.Drawing.Graphics graphics, Image image)
        {
            float imageWidth = image.Width;
            float imageHeight = image.Height;

            // scale so that the image covers the whole area, keeping it centered
            float scale = Math.Max(width / imageWidth, height / imageHeight);

            // Example: a 400x200 image in a 300x300 area gets scale max(0.75, 1.5) = 1.5 and a
            // 600x300 draw size, drawn at x = 150 - 300 = -150 so the excess is cropped equally on
            // both sides. width / 2 uses integer division.
            float drawWidth = imageWidth * scale;
            float drawHeight = imageHeight * scale;

            graphics.DrawImage(image, width / 2 - drawWidth / 2f, height / 2 - drawHeight / 2f, drawWidth, drawHeight);
        }

        /// <summary>
        /// Rebuilds render targets in this order: frame buffer objects, capture surfaces, their
        /// filtering, then their format. Does nothing before the graphics control exists.
        /// </summary>
        void RefreshRenderState()
        {
            if (glControl == null) return;

            UpdateFramebufferObjects();
            ResizeCaptureSurfaces();
            SetupFramebuffersFiltering();
            SetupFramebufferFormat();
        }

        void SetShadowPolygonOffset(bool shadowingEnabled, bool dualPassRefractionEnabled)
        {
            RenderContext.SetupPolygonOffsetForShadow(shadowingEnabled, dualPassRefractionEnabled);
        }

        /// <summary>
        /// Creates the user interface text textures: ProjectName at 20 pt, and ExportPath and
        /// ImportPath at 10 pt. Each text image is flipped vertically to match OpenGL's bottom-up
        /// rows and disposed as soon as its texture is created.
        /// </summary>
        void CreateTextTextures()
        {
            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984985954));

            // Setup the bitmaps for rendering the text
            glControl.MakeCurrent();

            // Indices 0, 1 and 2 hold the project name, export path and import path textures; a
            // new array replaces any earlier one.
            userInterfaceElementsTexture = new TextureBase[3];

            Font font = new Font(ResourceStrings.GetString(984985860), 20.0f);
            Font font1 = new Font(ResourceStrings.GetString(984985860), 10.0f);

            using (Image img = GetTextImage(ProjectName, font, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX
                                            , true))
                userInterfaceElementsTexture[0] = glControl.CreateTexture2D(img, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Linear, true, true, true, true);

            using (Image img = GetTextImage(ExportPath, font1, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX
                                , true))
                userInterfaceElementsTexture[1] = glControl.CreateTexture2D(img, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Linear, true, true, true, true);

            using (Image img = GetTextImage(ImportPath, font1, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX,
                                true))
                userInterfaceElementsTexture[2] = glControl.CreateTexture2D(img, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Linear, true, true, true, true);

            //Dispose

            font.Dispose();
            // The fonts are needed only to rasterize the text images, so both are disposed after
            // all three textures exist.
            font1.Dispose();

            Logger.Instance.Trace(InstanceId, ResourceStrings.GetString(984985907));
        }

        /// <summary>
        /// Does the initial setup to setup the OnPaint()/Paint timer handling.
        /// </summary>
        public void ResizeBegin()
        {
            // When batch-size adaptation is off, the delay timer is started and its result is
            // stored in resizeBegin. OnResize reads that flag when deciding whether to sort
            // entities for transparency.
            if (!ShouldAdaptBatchSize())
                resizeBegin = StartDelayTimer();
        }

        /// <summary>
        /// We override OnResize to stop rendering when the control is being resized
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (IsGraphicsReady())
                return;

            if (glControl != null)
            {
                // The context is made current before the resize, because the following steps
                // change its surfaces.
                glControl.MakeCurrent();
                glControl.Resize(Size);

                resizeBegin = true;
            }

            ResizeViewports();

            if (Viewports2 != null && Viewports2.Count != 0)
            {
                EnsureContextCurrent();

                // sizeChangedCounter is post-incremented, so transparency sorting runs only on the
                // first size change seen, and only if a resize was begun.
                if (sizeChangedCounter++ == 0 && resizeBegin)
                    SortEntitiesForTransparency2();
            }

            // Sizes of 2 px or less are skipped, the same threshold ResizeViewports uses, so
            // degenerate sizes never reach viewport setup or render-target rebuilds.
            if (ControlWidth() > 2 && ControlHeight() > 2 && Viewports != null)
            {
                for (int i = 0; i < Viewports2.Count; i++)
                {
                    Viewport vp = Viewports2[i];
                    vp.Setup(ControlHeight(), false);
                    if (glControl != null)
                        vp.CompileBackground();
                }

                RefreshRenderState();

                // renderSize is updated last, after ResizeViewports has already used the previous
                // value to scale zoom factors.
                renderSize = Size;
            }

            // In design mode, or while the progress bar is being repositioned, only the progress
            // bar location is updated; otherwise a repaint is requested.
            if (IsDesignMode() || updatingProgressBarLocation)
            {
                if (glControl != null)
                    this.ProgressBar.UpdateLocation();
            }
            else
            {
                if (glControl != null)
                {
                    Invalidate();
                    IsMouseCaptured = true;
                }
            }

            // With professional graphics the new size is shown at once: doRender paints and swaps
            // buffers directly, and doInvalidate falls back to a synchronous Refresh.
            if (IsProfessionalGraphicsAvailable() && glControl != null && ControlWidth() > 2 && ControlHeight() > 2)
            {
                if (doRender)
                {
                    PaintBackBuffer();
                    SwapBuffers();
                }
                else if (doInvalidate)
                {
                    Refresh();
                }
            }

            // On every resize event, resizeWatch is stopped and the delay timer restarted.
            if (glControl != null && resizeWatch != null)
            {
                resizeWatch.Stop();
                StartDelayTimer();
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Builds a WPF opacity mask from each viewport's outline with the border corner radius, so
        /// the area outside the viewports becomes transparent. Only the mask's alpha counts, so the
        /// blue brush just supplies an opaque fill.
        /// </summary>
        protected void ApplyOpacityMask()
        {
            DrawingBrush opacityMask = new DrawingBrush();
            GeometryDrawing geometryDrawing = new GeometryDrawing();
            GeometryGroup geometryGroup = new GeometryGroup();
            for (int i = 0; i < Viewports2.Count; i++)
            {
                PathGeometry pathGeometry = new PathGeometry();
                PathGeometry p = Viewports2[i].GetPathGeometryViewport(this.BorderOptions.CornerRadius);
                // A viewport without a path still adds an empty geometry, which contributes
                // nothing to the mask.
                if (p != null)
                    pathGeometry.AddGeometry(p);
                geometryGroup.Children.Add(pathGeometry);
            }
            geometryDrawing.Geometry = geometryGroup;
            geometryDrawing.Brush = Brushes.Blue;
            opacityMask.Drawing = geometryDrawing;

            // Pixel snapping and aliased edges keep the mask boundary hard instead of anti-aliased
            // along the rounded corners.
            this.SnapsToDevicePixels = true;
            this.VisualEdgeMode = EdgeMode.Aliased;
            this.OpacityMask = opacityMask;
        }

        #region Resize/{Create/Clear/Setup/...}FrameBuffers

        void ResizeCaptureSurfaces()
        {
            if (glControl == null) return;
            // Non-positive sizes are skipped; the capture surfaces follow the control size and
            // whether anti-aliasing is enabled.
            if (ControlWidth() <= 0 || ControlHeight() <= 0) return;

            glControl.ResizeSurfacesForCapture(Size, graphicsOptions.IsAntiAliasingEnabled());
        }

        #endregion Resize/{Create/Clear/Setup/...}FrameBuffers

        internal int GetSampleCount()
        {
            return sampleCount;
        }

        internal void SetSampleCount(int value)
        {
            // The new sample count is stored at once, but a redraw is requested only when more
            // than one viewport exists.
            sampleCount = value;
            if (Viewports2.Count > 1)
            {
                EnsureContextCurrent();
                RequestRedraw();
            }
        }

        /// <summary>
        /// Scales the viewports zoom to the new control height.
        /// </summary>
        protected void ResizeViewports()
        {
            if (Math.Min(ControlWidth(), ControlHeight()) <= 2 || Viewports == null)
                return;

            // ratio is the new control height over the last rendered height, so growing from 600
            // to 900 px multiplies each zoom factor by 1.5. renderSize must still hold the old
            // size here, which OnResize keeps by updating it afterwards.
            float ratio = (float)ControlHeight() / (float)renderSize.Height;

            for (int i = 0; i < Viewports2.Count; i++)
            {
                Viewport vp = Viewports2[i];
                // Viewports that are 2 px or smaller in either dimension keep their zoom.
                if (Math.Min(vp.Size.Width, vp.Size.Height) <= 2)
                    continue;

                vp.Camera.ZoomFactor *= ratio;
            }
        }

        /// <summary>
        /// A null view applies the toolbar layout to every viewport, otherwise only to the given
        /// one; nothing happens when there are no viewports.
        /// </summary>
        void ApplyToolBarsToViewports(Viewport view)
        {
            if (Viewports.Count == 0)
                return;

            if (view == null)
            {
                foreach (Viewport v in Viewports2)
                    ApplyToolBarsToViewport(v);
            }
            else
                ApplyToolBarsToViewport(view);
        }

        /// <summary>
        /// Invalidates the layout of each toolbar of the view, and of the main toolbar when the
        /// viewport at mainToolBar.ViewportIndex is this view.
        /// </summary>
        void ApplyToolBarsToViewport(Viewport view)
        {
            foreach (ToolBar tb in view.ToolBars)
                tb.InvalidateLayout(this, view);

            // update the main toolbar
            if (Viewports2[mainToolBar.ViewportIndex] == view)
                mainToolBar.InvalidateLayout(this, view);
        }

        #region Focus stuff

        /// <summary>
        /// Sets keyboard to the Workspace.
        /// </summary>
        /// <param name="keyEventArgs">
        /// Passes a KeyEventArgs to simulate a key down for the Workspace when the focus is set via an underlying container (e.g. WPF BasicContainer)
        /// </param>
        public bool SetFocus(KeyEventArgs keyEventArgs = null)
        {
            // Returns false without changing focus when the workspace cannot take focus or is
            // disabled.
            if (!Focusable || !IsEnabled)
                return false;

            // With professional graphics the workspace itself takes focus; otherwise focus goes to
            // hostControl.
            if (IsProfessionalGraphicsAvailable())
            {
                return Focus();
            }

            // setFocusInvoked tells OnLostFocus that this focus move was requested here, so it
            // does not reset the 3D mouse and touch contacts; OnLostFocus clears the flag again.
            setFocusInvoked = true;
            bool isSetFocus = hostControl.Focus();

            // The key event is replayed only after focus was obtained, so KeyDown handlers see the
            // key that caused the focus change.
            if (isSetFocus && keyEventArgs != null)
            {
                // let key down be available on Workspace.KeyDown
                OnKeyDown(keyEventArgs);
            }

            return isSetFocus;
        }

        /// <summary>
        /// We override OnGotFocus to repaint.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            // Ignored when professional graphics is off and the control is not hit-test visible.
            if (!IsProfessionalGraphicsAvailable() && !IsHitTestVisible)
                return;

            hasFocus = true;
            // Marks the workspace focused and sets up the 3D mouse device before repainting.
            InitializeMouse3DDevice();

            // Design mode repaints through RefreshDrawing. At run time the back buffer is painted
            // and swapped immediately, but only when viewports and a graphics control exist.
            if (IsDesignMode())
                RefreshDrawing();
            else if (Viewports.Count > 0 && glControl != null)
            {
                PaintBackBuffer();
                SwapBuffers();
            }
            base.OnGotFocus(e);
        }

        /// <summary>
        /// We override OnLostFocus to repaint.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (!IsProfessionalGraphicsAvailable() && !IsHitTestVisible)
                return;

            // Clears hasFocus; outside design mode the back buffer is painted and swapped at once
            // instead of waiting for an invalidation.
            hasFocus = false;
            if (IsDesignMode())
                Invalidate();
            else
            {
                PaintBackBuffer();
                SwapBuffers();
            }

            // Unless this focus loss follows a SetFocus call, the active 3D mouse is released and
            // multi-touch contacts are reset.
            if (!setFocusInvoked)
            {
                mouse3d.UnsetActiveMouse3d();
                multiTouch3d.ResetContacts();
            }
            setFocusInvoked = false;
            base.OnLostFocus(e);
        }

        #endregion

        #region Mouse enter/leave/hover events

        /// <summary>
        /// We override OnMouseEnter to repaint.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// We override OnMouseLeave to repaint.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears hover-only state on the active viewport: the ViewCubeIcon's picked entity,
            // toolbar buttons left in MouseOver and the cancel button. isInvalidate records
            // whether anything changed.
            base.OnMouseLeave(e);

            // clear all viewports ViewCube/ViewCubeIcon related state
            bool isInvalidate = false;
            if (Viewports2.Count > 0)
            {
                ViewCubeIcon vci = GetActiveViewport().ViewCubeIcon;
                if (vci != null && vci.Visible)
                {
                    if (vci.PickedEntity != null)
                    {
                        vci.PickedEntity = null;
                        isInvalidate = true;
                    }
                }
                // clear also all toolbar buttons states
                foreach (ToolBar tb in GetActiveViewport().ToolBars)
                    if (tb.Visible)
                        foreach (ToolBarButton tbb in tb.Buttons)
                            if (tbb.GetState() == ToolBarButton.ToolBarClickType.MouseOver)
                            { tbb.SetState(ToolBarButton.ToolBarClickType.Normal); isInvalidate = true; }

                // The cancel button on mainToolBar is checked only while the progress bar is
                // displayed with its cancel button visible.
                if (ProgressBar != null && ProgressBar.IsDisplayed() && ProgressBar.CancelButton.Visible)
                    if (mainToolBar.CancelButton.GetState() == ToolBarButton.ToolBarClickType.MouseOver)
                    {
                        mainToolBar.CancelButton.SetState(ToolBarButton.ToolBarClickType.Normal);
                        isInvalidate = true;
                    }
            }

            // hide MagnifyingGlass if visible
            if (ActionMode == actionType.MagnifyingGlass)
            {
                // SetHidden is called whether or not the glass is currently shown, so a repaint is
                // always requested in this action mode.
                MagnifyingGlass.SetHidden(true);
                isInvalidate = true;
            }

            // since the Paint is being supressed by OnMouseEnter/OnMouseLeave when the mose is outside the client area
            // we now force painting in order for the magnifying glass to disappear
            if (isInvalidate && !IsWorkerBusy)
            {
                // The forced repaint happens only if something changed and no background work is
                // running.
                PaintBackBuffer();
                SwapBuffers();
            }
        }

        #endregion

        #region ProgressChanged
        /// <summary>
        /// Raises ProgressChanged with the work unit's arguments and this workspace as sender; does
        /// nothing when there are no subscribers.
        /// </summary>
        protected void FireProgressChanged(WorkUnit.ProgressChangedEventArgs e)
        {
            // forward workunit progress event to ProgressChanged event
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }
        #endregion

        /// <summary>
        /// Begins the initialization of a Workspace that is used on a form or by another component.
        /// </summary>
        public override void BeginInit()
        {
            // Turns design mode off first, then sets init, which makes RenderOffscreenBitmap
            // return false until EndInit.
            if (IsDesignMode())
                SetDesignMode(false);
            init = true;
        }

        /// <summary>
        /// Ends the initialization of a Workspace that is used on a form or by another component.
        /// </summary>
        public override void EndInit()
        {
            // renderSize takes the size at the end of initialization, giving ResizeViewports its
            // first baseline height.
            init = false;
            renderSize = Size;
        }


        /// <summary>
        /// Enables/disables Eyeshot classes for design time.
        /// </summary>
        /// <param name="suspend"></param>
        /// <remarks>
        /// Call this method with a false parameter to set your Workspaces for Eyeshot into the "ready to use" state. This disables the set_designMode flag for all the classes used in Eyeshot.
        /// This can be ideally placed in the mainForm_Load event (or wpf code behind).
        /// </remarks>
        public static void SuspendDesigner(bool suspend)
        {
            // With suspend false, IsEnabledByDefault is set first so that SetDesignMode(true)
            // passes its guard. With suspend true, SetDesignMode(false) runs only if
            // IsEnabledByDefault was already true; the flag then becomes false, so later
            // SetDesignMode calls do nothing.
            if (!suspend)
                IsEnabledByDefault = true;
            SetDesignMode(!suspend);
            IsEnabledByDefault = !suspend;
        }

        /// <summary>
        /// Enables/disables design mode for various Eyeshot classes.
        /// </summary>
        /// <param name="value"></param>
        internal static void SetDesignMode(bool value)
        {
            // When IsEnabledByDefault is false, the four design-mode flags below are left
            // untouched.
            if (!IsEnabledByDefault)
                return;

            DisposableBase.DesignMode_ = value;
            BorderSettings.borderSettingsDesignMode = value;
            BackgroundSettings.RaiseEventEnabled = value;
            BoundingBoxSettings.boundingBoxSettingsDesignMode = value;
        }

        internal void UpdateMouse3DSubscriptions()
        {
            // Handlers are removed before being added, so repeated calls do not stack them; they
            // are attached again only while the workspace is enabled.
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

        #region SelectionBoxColors

        static SelectionBoxColorsSettings CreateDefaultSelectionBoxColors()
        {
            // Each call returns a new instance, so the default used for comparison and reset is
            // never the object held by the property.
            return new SelectionBoxColorsSettings();
        }

        /// <summary>
        /// Gets or sets the appearance of the workspace's <see cref="SelectionBoxColorsSettings">SelectionBoxColorsSettings</see>.
        /// </summary>
        /// <example>
        /// <code>
        /// myWorkspace.SelectionBoxColors.BorderColor = Color.Red;
        /// myWorkspace.SelectionBoxColors.FillColor = Color.Blue;
        /// myWorkspace.SelectionBoxColors.FillTransparency = 90;
        /// myWorkspace.SelectionBoxColors.BorderWidth = 3;
        /// myWorkspace.SelectionBoxColors.IconFile = new FileInfo(@"path\to\your\file.png");
        /// myWorkspace.SelectionBoxColors.ContainedBorderColor = Color.Coral;
        /// myWorkspace.SelectionBoxColors.ContainedFillColor = Color.ForestGreen;
        /// myWorkspace.SelectionBoxColors.IconFileContained = new FileInfo(@"path\to\another\file.png");
        /// myWorkspace.SelectionBoxColors.PolylineBorderColor = Color.Orange;
        /// myWorkspace.SelectionBoxColors.PolylineFillColor = Color.Fuchsia;
        /// myWorkspace.SelectionBoxColors.PolylineFillTransparency = 80;
        /// myWorkspace.SelectionBoxColors.PolylineSegmentColor = Color.Chocolate;
        /// </code>
        /// </example>
        /// <seealso cref="MagnifyingGlass"/>
        [Description("The colors used to draw the selection box and polygon.")]
        [Category("Workspace - Selection")]
        public SelectionBoxColorsSettings SelectionBoxColors
        {
            get { return this.selectionBoxColors; }
            set { this.selectionBoxColors = value; }
        }

        /// <summary>
        /// Compares SelectionBoxColors with the default value.
        /// </summary>
        bool HasDefaultSelectionBoxColors()
        {
            // Returns true when the current settings differ from a fresh default instance.
            return SelectionBoxColors.DiffersFrom(CreateDefaultSelectionBoxColors());
        }

        /// <summary>
        /// Restores the default SelectionBoxColors.
        /// </summary>
        void ResetSelectionBoxColors()
        {
            // Replaces the settings object itself rather than resetting its fields.
            SelectionBoxColors = CreateDefaultSelectionBoxColors();
        }

        #endregion

        internal double GetTessellationTolerance()
        {
            // Reads and writes ZoomFactor as the tessellation tolerance.
            return ZoomFactor;
        }

        internal void SetTessellationTolerance(double value)
        {
            // Only a changed value discards tessellated faces: first on visible entities, then on
            // the entities of every merged block. An equal value leaves everything unchanged.
            if (value != ZoomFactor)
            {
                ZoomFactor = value;

                ClearEntityFaces(GetVisibleEntityList());

                foreach (Block block in GetMergedBlocks())
                    ClearEntityFaces(block.Entities);
            }
        }

        /// <summary>
        /// Empties the Faces collection of each Solid and Mesh that has one; other entity types and
        /// null Faces are skipped.
        /// </summary>
        private static void ClearEntityFaces(IList<Entity> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                Entity ent = entities[i];

                if (ent is Solid)
                {
                    if (((Solid)ent).Faces != null)
                        ((Solid)ent).Faces.Clear();

                }
                else if (ent is Mesh)
                {
                    if (((Mesh)ent).Faces != null)
                        ((Mesh)ent).Faces.Clear();
                }
            }
        }

        #region MagnifyingGlass

        static MagnifyingGlassSettings CreateDefaultMagnifyingGlassSettings()
        {
            return new MagnifyingGlassSettings();
        }

        /// <summary>
        /// Gets or sets the appearance of the workspace's <see cref="MagnifyingGlassSettings">MagnifyingGlassSettings</see>.
        /// </summary>
        [Category("Workspace")]
        [Description("The colors used to draw the selection box and polygon.")]
        public MagnifyingGlassSettings MagnifyingGlass
        {
            get { return this.magnifyingGlass; }
            set { this.magnifyingGlass = value; }
        }

        /// <summary>
        /// Compares MagnifyingGlass with the default value.
        /// </summary>
        bool HasDefaultMagnifyingGlass()
        {
            // Returns true when the current magnifying glass settings differ from a fresh default
            // instance.
            return MagnifyingGlass.DiffersFrom(CreateDefaultMagnifyingGlassSettings());
        }

        /// <summary>
        /// Restores the default MagnifyingGlass.
        /// </summary>
        void ResetMagnifyingGlass()
        {
            MagnifyingGlass = CreateDefaultMagnifyingGlassSettings();
        }

        #endregion

        /// <summary>
        /// Gets or sets whether frame buffer objects are used.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseFrameBufferObject
        {
            get
            {
                return graphicsOptions.useFrameBufferObject;
            }
            set
            {
                // The flag is stored even without a graphics control. When one exists, shadow maps
                // are cleared and capture surfaces and frame buffer objects are rebuilt under the
                // current context.
                graphicsOptions.useFrameBufferObject = value;

                if (glControl != null)
                {
                    glControl.MakeCurrent();
                    glControl.ClearShadowMaps();
                    ResizeCaptureSurfaces();
                    UpdateFramebufferObjects();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseShaders
        {
            get
            {
                // Direct3D always reports shaders as in use and ignores assignments, so the stored
                // option never changes there.
                if (glControl != null && glControl.IsDirect3D)
                    return true;

                return graphicsOptions.UseShaders;
            }
            set
            {
                if (glControl != null && glControl.IsDirect3D)
                    return;

                bool oldValue = graphicsOptions.UseShaders;
                graphicsOptions.UseShaders = value;

                if (glControl != null)
                {
                    glControl.MakeCurrent();

                    // Shadow maps are cleared only when the value actually changes.
                    if (oldValue != value)
                        glControl.ClearShadowMaps();

                    if (value)
                    {
                        // Shaders are initialized only when switching from off to on, and only if
                        // the device supports them.
                        if (!oldValue)
                        {
                            if (glControl.ShadersSupported)
                                InitializeShaders(true);
                            // force update
                            glControl.compositingAvailabilityFlags = Int32.MaxValue;

                        }
                    }
                    else
                    {
                        // Switching off releases shaders and compositing buffers, the same two
                        // steps CheckOpenGLError takes when it recovers from an error.
                        ReleaseShaders();
                        FreeCompositingBuffers();
                    }

                    // UpdateRenderer runs after any assignment while a graphics control exists,
                    // even when the value did not change.
                    UpdateRenderer();
                }
            }
        }

        /// <summary>
        /// Loads planar reflection textures when enabled, then the standard and blur shaders. A
        /// GraphicsException is not propagated: it turns off ShadersHqrMainSwitch and releases
        /// shaders instead.
        /// </summary>
        internal void InitializeShaders(bool updateRenderer)
        {
            if (glControl.ShadersSupported)
            {
                try
                {
                    if (RenderedDisplaySettings.PlanarReflections)
                        RefreshAllViewportShaders();

                    glControl.InitStandardShaders(RenderedDisplaySettings.RealisticShadowQuality, ref StandardShaders, glControl.ActiveLights);
                    glControl.InitBlurShader();
                }
                catch (GraphicsException)
                {
                    graphicsOptions.ShadersHqrMainSwitch = false;
                    ReleaseShaders();
                }

                // If no shader technique is active afterwards, including after that failure, the
                // simple shader is selected.
                if (glControl.CurrentShaderTechnique == null)
                    glControl.SetShader(shaderType.Simple, null, true);
            }

            if (updateRenderer)
                UpdateRenderer();
        }

        /// <summary>
        /// Updates the planar reflection textures of all viewports under the current context; does
        /// nothing without a graphics control.
        /// </summary>
        internal void RefreshAllViewportShaders()
        {
            if (glControl == null) return;

            glControl.MakeCurrent();

            for (int i = 0; i < Viewports2.Count; i++)
                Viewports2[i].UpdatePlanarReflectionTexture();
        }

        /// <summary>
        /// Single-viewport form of RefreshAllViewportShaders that also requires shader support.
        /// </summary>
        internal void RefreshViewportShaders(Viewport viewport)
        {
            if (glControl == null) return;
            if (!glControl.ShadersSupported)
                return;

            glControl.MakeCurrent();
            viewport.UpdatePlanarReflectionTexture();
        }

        void FreeCompositingBuffers()
        {
            glControl.FreeCompositingObjects();
        }

        /// <summary>
        /// Frees each viewport's shaders, then on Direct3D cleans up the shader set taken from the
        /// first viewport, then the standard shaders. Finally it clears the active shader and
        /// shader set. Returns early when Viewports is null.
        /// </summary>
        void ReleaseShaders()
        {
            if (Viewports == null) return;

            for (int i = 0; i < Viewports2.Count; i++)
                Viewports2[i].FreeShaders();

            if (glControl.IsDirect3D && Viewports2.Count > 0)
            {
                var shaders = Viewports2[0].GetShaders();
                glControl.CleanUpShaders(ref shaders);
            }

            glControl.CleanUpShaders(ref StandardShaders);

            glControl.SetShader(shaderType.None, null, false);
            glControl.SetShaders(null, false, null);
        }

        #region AttributeReferences

        /// <summary>
        /// Gets or sets the AttributeReferences visibility mode.
        /// </summary>
        [Category("Workspace")]
        [Description("Gets or sets the AttributeReferences visibility mode.")]
        public attributeReferenceVisibilityType AttributeReferenceVisibilityMode
        {
            get { return documentSettings.AttributeReferenceVisibilityMode; }
            set { documentSettings.AttributeReferenceVisibilityMode = value; }
        }

        /// <summary>
        /// Indicates whether AttributeReferenceVisibilityMode was changed from default value.
        /// </summary>
        bool IsAttributeReferenceVisible()
        {
            // True when the mode differs from OverridesDefinition, the value
            // HideAttributeReferences restores.
            return AttributeReferenceVisibilityMode != attributeReferenceVisibilityType.OverridesDefinition;
        }

        /// <summary>
        /// Force AttributeReferenceVisibilityMode to be default.
        /// </summary>
        void HideAttributeReferences()
        {
            AttributeReferenceVisibilityMode = attributeReferenceVisibilityType.OverridesDefinition;
        }

        #endregion

        /// <summary>
        /// Synchronizes block attributes for the model entities, for each block's own entities and,
        /// on a Drawing, for every sheet's entities, always against the same Blocks collection.
        /// </summary>
        internal void RefreshBlockEntities()
        {
            this.SyncBlockAttributes(Blocks, Entities);

            foreach (Block block in this.Blocks)
                this.SyncBlockAttributes(Blocks, block.Entities);

            if (this is Drawing)
            {
                foreach (Sheet sheet in ((Drawing)this).Sheets)
                    this.SyncBlockAttributes(Blocks, sheet.Entities);
            }
        }
    }
}
