/*
 * Handles painting, resizing, focus and mouse-leave for the rendering control, and saves and loads
 * scene data. PaintFrame chooses between an error panel, the cached screenshotBitmap and a live
 * OnPaint; RenderDesignBitmap fills that bitmap through DrawSceneIntoBitmap. OnResize passes the
 * new size to the render context, rescales camera zoom by the ratio of the current height to
 * lastSize, rebuilds viewport backgrounds and capture surfaces, and requests a repaint.
 * ShowPaintError and ShowDesignError set error state that PaintFrame reads through IsErrorInPaint,
 * and that state also switches double buffering. Scene files go through WriteFile and ReadFile
 * with each environment's cursor and action mode swapped out and then restored, while the obsolete
 * Save/LoadScene methods stream five collections with BinaryFormatter in a fixed order, filtered
 * by SceneBinder on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using Matrix = System.Drawing.Drawing2D.Matrix;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Graphics;
using devDept.Serialization;
using Media = System.Windows.Media;

#region WINFORMS
using System.Windows.Forms;
#endregion

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Events

        /// <summary>
        /// This event is raised when an error happens during the drawing.
        /// </summary>
        [Category("Environment"), Description("Occurs when an error happens during the drawing.")]
        public event ErrorEventHandler ErrorOccurred
        {
            add
            {
                // Handlers are combined into errorHandler, which OnPaint invokes after DrawScene
                // or CheckGlError throws.
                errorHandler += value;
            }
            remove
            {
                errorHandler -= value;
            }
        }

        #endregion

        /// <summary>
        /// Takes one of three paths on each paint: the error panel when IsErrorInPaint holds, the
        /// cached screenshotBitmap drawn at the origin in design or designer-bitmap mode, and
        /// otherwise a live OnPaint.
        /// </summary>
        internal void PaintFrame(PaintEventArgs e)
        {
            if (IsErrorInPaint())
            {
                PaintDesignError(e.Graphics);
                return;
            }

            if (IsDesignMode())
            {
                // In design mode only the cached bitmap is shown, so nothing is painted until
                // RenderDesignBitmap has produced one.
                if (screenshotBitmap != null)
                {
                    e.Graphics.DrawImage(screenshotBitmap, 0, 0);
                    return;
                }
            }
            else if (IsDesignerBitmapMode())
            {
                if (screenshotBitmap != null)
                {
                    e.Graphics.DrawImage(screenshotBitmap, 0, 0);
                    return;
                }

                // When there is no bitmap and the native renderer is in use, this returns without
                // drawing anything.
                if (!UsesNativeRenderer())
                {
                    OnPaint();
                    return;
                }
            }
            else
                OnPaint();
        }

        /// <summary>
        /// Fills the client area light gray, draws a 27 px red title band with ErrorGeneric in 14
        /// pt bold white, then the message in 9 pt from y = 32, and finally the border. The message
        /// is DefaultName while isRotating is set (ShowDesignError sets both) and ErrorDetails
        /// otherwise (set by ShowPaintError).
        /// </summary>
        protected override void PaintDesignError(Graphics g)
        {
            string text = isRotating ? DefaultName : ErrorDetails;

            g.FillRectangle(new SolidBrush(Color.LightGray), 0, 0, GetWidth(), GetHeight());
            using (Font titleFont = new Font("Arial", 14, FontStyle.Bold))
            {
                g.FillRectangle(new SolidBrush(Color.FromArgb(200, 0, 0)), 0, 0, GetWidth(), 27);
                using (SolidBrush titleBrush = new SolidBrush(Color.White))
                    g.DrawString(ErrorGeneric, titleFont, titleBrush, new RectangleF(1, 1, GetWidth(), 27));
            }
            using (Font font = new Font("Arial", 9))
            {
                using (SolidBrush textBrush = new SolidBrush(Color.Black))
                    g.DrawString(text, font, textBrush, new RectangleF(2, 32, GetWidth() - 4, GetHeight() - 30), StringFormat.GenericDefault);
                DrawBorder(g);
            }
            // Flush pushes any pending GDI+ drawing out before the method returns.
            g.Flush();
        }

        #region protected override void OnPaint()

        /// <summary>
        /// Renders one frame through DrawScene and keeps the fps figure up to date.
        /// minFrameInterval counts the frames drawn since frameStopwatch was last restarted.
        /// </summary>
        protected override void OnPaint()
        {
            // dopo 1.5 sec che non vi sono stati paint si resettano i frame
            if (frameStopwatch.ElapsedMilliseconds > 1500)
            {
                // Clearing the count and the stopwatch together means the idle gap is not counted
                // in the next fps average.
                minFrameInterval = 0;
                frameStopwatch.Restart();
            }

            try
            {
                // The viewport at index frameCount is passed when frameCount is zero or more, and
                // null otherwise; the scale comes from GetScaleFactor.
                DrawScene(frameCount >= 0 ? Viewports2[frameCount] : null,
                    1, GetScaleFactor(), RectangleF.Empty, true,
                    true,
                    false
                    );

                // CheckGlError runs inside the try, so an OpenGL error it turns into an
                // EyeshotException reaches the same catch as a drawing failure.
                CheckGlError();
            }
            catch (Exception drawSceneException)
            {
                // The exception text becomes ErrorDetails and puts the control into paint-error
                // state, so the next PaintFrame draws the error panel instead of calling OnPaint
                // again. Subscribers then receive the text, the stack trace and
                // renderContext.GraphicsDataWithError.
                ShowPaintError(drawSceneException.ToString());
                errorHandler?.Invoke(this, new ErrorOccurredEventArgs(drawSceneException.ToString(), drawSceneException.StackTrace, renderContext.GraphicsDataWithError));       
            }

            // The frame is counted even when drawing failed.
            minFrameInterval++;

            // calcolo fps
            if (frameStopwatch.ElapsedMilliseconds > 1000)
            {
                frameStopwatch.Stop();
                // For example, 45 frames counted over 1200 ms give 45 / 1.2 = 37.5 fps.
                fps = (float)minFrameInterval / ((float)frameStopwatch.ElapsedMilliseconds / 1000); // media ogni secondo
                minFrameInterval = 0;
                frameStopwatch.Restart();
            }
        }
		#endregion

        /// <summary>
        /// Draws a translucent white track barMargin + 2 px wide and 11 px high, then a green
        /// gradient fill barMargin * value / maxValue px wide, outlined 1 px narrower. The division
        /// is on integers: barMargin 200, value 30 and maxValue 100 give 60 px, and a maxValue of 0
        /// throws DivideByZeroException.
        /// </summary>
        static void DrawProgressBar(PaintEventArgs e, int progressBarTop, int value, int maxValue, int left, int barMargin)
        {
            const int barHeight = 11;

            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(140, Color.White)), left + 1, progressBarTop + 2, barMargin + 2, barHeight);

            e.Graphics.FillRectangle(
                new LinearGradientBrush(new Point(left + 1, 0), new Point(left + barMargin * 2, 0),
                    Color.FromArgb(220, Color.Green), Color.FromArgb(220, Color.LawnGreen)),
                    left + 2, progressBarTop + 1 + 2, barMargin * value / maxValue, barHeight - 2);

            e.Graphics.DrawRectangle(new Pen(Color.FromArgb(240, Color.Green)), left + 2, progressBarTop + 1 + 2, barMargin * value / maxValue - 1, barHeight - 2 - 1);
        }

        /// <summary>
        /// Builds a small arrow outline inside a 5 x 10 unit box, then positions it just after the
        /// right end of the measured percentage text and 4 px above that text's bottom edge.
        /// </summary>
        static void DrawArrowMarker(PaintEventArgs e, int progressBarTop, int left, string percentage, Font percentageFont)
        {
            GraphicsPath arrow = new GraphicsPath();
            arrow.AddLine(0, 0, 5, 0);
            arrow.AddLine(5, 2, 2, 2.05f);
            arrow.AddLine(2.05f, 2, 2.05f, 10);
            arrow.AddLine(2.05f, 10, 0, 10);
            arrow.AddLine(0, 10, 0, 0);
            arrow.CloseFigure();

            var measure = e.Graphics.MeasureString(percentage, percentageFont);

            Matrix m = new Matrix();
            // GDI+ Matrix operations prepend by default, so the points are scaled by 1.5 first,
            // then rotated by 225 degrees, and only then translated.
            m.Translate(left + measure.Width, progressBarTop + measure.Height - 4);
            m.Rotate(225);
            m.Scale(1.5f, 1.5f);
            
            arrow.Transform(m);
            // The gradient runs vertically, from just above the bottom of the text up to 6 px
            // above progressBarTop.
            e.Graphics.FillPath(new LinearGradientBrush(new Point(0, progressBarTop + (int)measure.Height - 2), new Point(0, progressBarTop - 6), Color.Green, Color.LawnGreen), arrow);
            e.Graphics.DrawPath(new Pen(Color.DarkGreen), arrow);
        }

        /// <summary>
        /// Does nothing under Direct3D. On a pending OpenGL error with shader support, it switches
        /// off ShadersHqrMainSwitch, refreshes the shading settings, cleans up the shaders and
        /// requests a repaint instead of throwing. Without shader support it throws an
        /// EyeshotException with the context's error text, which OnPaint catches.
        /// </summary>
        internal void CheckGlError()
        {
            if (renderContext.IsDirect3D)
                return;

            // GetError returns 0 when no error is pending.
            int error = OpenGL.GlFunctions.GetError();
            if (error != 0)
            {
                if (renderContext.ShadersSupported)
                {
                    ControlData.ShadersHqrMainSwitch = false;

                    updateAllShadingSettings();
                    CleanUpShaders();

                    Invalidate();
                    return;
                }

                throw new EyeshotException(renderContext.GetErrorString(error));
            }
        }
        
        /// <summary>
        /// Sets the design-error flag and stores the message in DefaultName, which PaintDesignError
        /// shows while that flag is set.
        /// </summary>
        internal void ShowDesignError(string error)
        {
            SetDesignErrorState(true);
            DefaultName = error;
        }


        void SetDesignErrorState(bool value)
        {
            // PaintDesignError reads isRotating to choose DefaultName over ErrorDetails; double
            // buffering is then recomputed from IsErrorInPaint.
            isRotating = value;
            UpdateDoubleBuffering();
        }

        void UpdateDoubleBuffering()
        {
            DoubleBuffered(IsErrorInPaint());
        }

        /// <summary>
        /// Switches into paint-error state and keeps the text in ErrorDetails for PaintDesignError.
        /// </summary>
        internal void ShowPaintError(string error)
        {
            SetPaintErrorState(true);
            ErrorDetails = error;
        }

        #region private void SetPaintErrorState(bool value)

        private void SetPaintErrorState(bool value)
        {
            // Clearing the state also drops the GraphicsDataWithError kept from the earlier
            // failure. Double buffering is turned on with the error state and off when the state
            // is cleared.
            ControlData.errorInPaint = value;
            if (value == false && renderContext != null)
                renderContext.GraphicsDataWithError = null;

            DoubleBuffered(value);
        }
        #endregion

        /// <summary>
        /// Creates a rounded rectangle path.
        /// </summary>
        /// <param name="rect"> :the rectangle to round </param>
        /// <param name="radio"> :border corner radio </param>
        /// <returns>A path representing the rounded rectangle</returns>
        private GraphicsPath CreateRoundedRectPath(Rectangle rect, int radio)
        {
            // Traces the outline clockwise from the top-left corner, with arcs of diameter 2 *
            // radio at each corner joined by straight edges, and then closes it. For example, rect
            // (0,0,100,50) with radio 10 puts the top-left arc in box (0,0,20,20) from 180 to 270
            // degrees and the top-right arc in box (80,0,20,20).
            GraphicsPath gp = new GraphicsPath();
            gp.AddArc(rect.X, rect.Y, radio * 2, radio * 2,  180, 90);
            gp.AddLine(rect.X + radio, rect.Y, rect.Right - radio * 2, rect.Y);
            gp.AddArc(rect.X + rect.Width - radio * 2, rect.Y, radio * 2, radio * 2, 270, 90);
            gp.AddLine(rect.Right, rect.Y + radio * 2, rect.Right, rect.Y + rect.Height - radio * 2);
            gp.AddArc(rect.X + rect.Width - radio * 2, rect.Y + rect.Height - radio * 2, radio * 2, radio * 2, 0, 90);
            gp.AddLine(rect.Right - radio * 2, rect.Bottom, rect.X + radio * 2, rect.Bottom);
            gp.AddArc(rect.X, rect.Bottom - radio * 2, radio * 2, radio * 2, 90, 90);
            gp.AddLine(rect.X, rect.Bottom - radio * 2, rect.X, rect.Y + radio * 2);
            gp.CloseFigure();
            return gp;
        }

        /// <summary>
        /// Builds a tab-shaped outline: an 80 px wide, 20 px high tab on the top-left above the
        /// full-width body. Consecutive AddLine calls are joined automatically, so for rect
        /// (0,0,200,100) the points run (0,0), (80,0), (80,20), (200,20), (200,100), (0,100) and
        /// back to (0,0).
        /// </summary>
        private GraphicsPath CreateTabPath(Rectangle rect, int radio)
        {
            int BevelWidth = 80;
            int BevelHeight = 20;
            GraphicsPath gp = new GraphicsPath();

            gp.AddLine(rect.X, rect.Y, rect.X + BevelWidth, rect.Y);
            gp.AddLine(rect.X + BevelWidth, rect.Y, rect.X + BevelWidth, rect.Y + BevelHeight);
            gp.AddLine(rect.Right, rect.Y + BevelHeight, rect.Right, rect.Y + rect.Height);
            gp.AddLine(rect.Right, rect.Bottom, rect.X, rect.Bottom);
            gp.AddLine(rect.X, rect.Bottom, rect.X, rect.Y);

            gp.CloseFigure();
            return gp;
        }

		#region [Conditional("WINFORMS")]
        /// <summary>
        /// Calls to this method are compiled only where the calling code defines the WINFORMS
        /// symbol.
        /// </summary>
        [Conditional("WINFORMS")]
		#endregion
        public void UpdateDesignModeScene()
        {
            // isFrameLimited stops a nested call while the bitmap is being rebuilt; it is set
            // before the callbacks run and cleared after them.
            if (isFrameLimited)
                return;

            if (isDesignTimeMode)
                return;

            isFrameLimited = true;

            // designTimeFuncHandler runs before the bitmap is rebuilt and
            // designTimeCallbackHandler after it, each only when it is set.
            designTimeFuncHandler?.Invoke();
            RenderDesignBitmap();
            designTimeCallbackHandler?.Invoke();

            isFrameLimited = false;
        }

        /// <summary>
        /// Rebuilds screenshotBitmap from an offscreen render of the scene so that PaintFrame can
        /// draw it. It returns false without touching the bitmap when isSelectionBoxVisible is set
        /// (from BeginInit until EndInit), when there is no render context, or when the control has
        /// zero width or height.
        /// </summary>
        internal bool RenderDesignBitmap()
        {
            if (isSelectionBoxVisible)
                return false;

            if (renderContext == null)
                return false;

            // Viewport colors and wallpaper backgrounds are set up before the render. If any
            // viewport or the manipulator reports that other elements need initializing, the
            // user-interface elements are compiled once, after the loop.
            setupviewportsAndEntitiesBoundingBox(Viewports2.Count);

            renderContext.MakeCurrent();
            bool initializeOtherStuff = false;

            for (int vpIndex = 0; vpIndex < Viewports2.Count; vpIndex++)
            {
                Viewport vp = Viewports2[vpIndex];
                vp.SetupViewportColors(GetHeight(), renderContext, true);
                // The |= keeps the flag true once any single viewport has returned true.
                initializeOtherStuff |= vp.SetupWallpaperBackgroundVisualInfo();
            }

            initializeOtherStuff |= Manipulator.CommitInitializeOtherStuff();

            if (initializeOtherStuff)
                CompileUserInterfaceElements();

            if (Viewports2.Count > 0)
                UpdateBoundingBox();

            int w = GetWidth();
            int h = GetHeight();

            // This size check comes after the setup steps, so those steps run even when no bitmap
            // is produced.
            if (GetHeight() == 0 || GetWidth() == 0)
                return false;

            // The previous bitmap is disposed before it is replaced, which releases its GDI+
            // resources.
            if (screenshotBitmap != null)
                screenshotBitmap.Dispose();

            // The native renderer gets 32 bpp ARGB (4 bytes per pixel) and the others 24 bpp RGB
            // (3 bytes); the Bpp passed below has to match this.
            screenshotBitmap = new Bitmap(w, h, UsesNativeRenderer() ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);

            Rectangle area = new Rectangle(0, 0, w, h);
            hasFocus = true;
            // LockBits exposes the pixel memory that DrawSceneIntoBitmap writes into; UnlockBits
            // has to follow before the bitmap can be drawn or flipped.
            BitmapData result = screenshotBitmap.LockBits(area, ImageLockMode.WriteOnly, screenshotBitmap.PixelFormat);
            DrawSceneIntoBitmap(new DrawSceneParams
            {
                DrawScale = 1,
                LineWeightFactor = 1,
                DrawOverlay = true,
                DrawShadowPass = true,
                DrawTransparent = false,
                Entities = Entities,
                RenderContext = renderContext,
                Bpp = UsesNativeRenderer() ? 4 : 3
            }, 0, 0, w, h, result, null, true, new RenderContextBase.drawSceneFuncDelegate(RenderScene));

            screenshotBitmap.UnlockBits(result);
            // Rotate180FlipX is the same as a vertical flip, so the rows written by the renderer
            // end up in reverse order.
            screenshotBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

            return true;
        }

        /// <summary>
        /// Renders the scene through renderContext.DrawOnTextureOrBitmap into either the locked
        /// bitmap or the given texture. With no texture, the target row width in pixels is the
        /// stride divided by bytes per pixel: a width of 101 at 3 Bpp has a stride of 304 (padded
        /// to a multiple of 4), and 304 / 3 gives 101. With a texture, textureWidth stays 0 and the
        /// texture becomes the target.
        /// </summary>
        internal void DrawSceneIntoBitmap(DrawSceneParams paintSceneParams, int xStart, int yStart, int width, int height,
                BitmapData result, TextureBase texture, bool renderOverlay, RenderContextBase.drawSceneFuncDelegate modulatedFunction)
        {
            Viewport vp = paintSceneParams.Viewport;

            // Save old info.
            int textureWidth = 0;
            TextureBase newTexture = null;

            if (texture == null)
            {
                textureWidth = result.Stride /  paintSceneParams.Bpp;
            }
            else
            {
                newTexture = texture;
            }

            Point oldLocation = new Point();

            // A given viewport is moved for the duration of the draw to (0, GetHeight() minus its
            // height), and UpdateViewFrame recomputes the view for that position; the old location
            // is put back once drawing returns.
            if (vp != null)
            {
                oldLocation = vp.Location;
                vp.Location = new Point(0, GetHeight() - vp.Size.Height);
                paintSceneParams.UpdateViewFrame();
            }

            renderContext.DrawOnTextureOrBitmap(newTexture, null, result, textureWidth,
                IsAntiAliasingAvailable,
                AskForAntiAliasing, ControlData.RealAntialiasingSamples, width, height, modulatedFunction, paintSceneParams,
                renderOverlay, paintSceneParams.Bpp, false);

            if (vp != null)
                vp.Location = oldLocation;
        }

        /// <summary>
        /// Scales the image by the larger of the two ratios so that it covers the whole w x h area,
        /// and centers it; the other axis extends past the area. For w = 800, h = 600 and a 400 x
        /// 400 image, the ratios are 2 and 1.5, so the image is drawn 800 x 800 at (0, -100).
        /// </summary>
        internal void DrawImageFitted(int w, int h, System.Drawing.Graphics g, Image image)
        {
            Image bmp = image;

            float ratio;
            float bmpWidth = bmp.Width;
            float bmpHeight = bmp.Height;
            int oglCenterX = w / 2;
            int oglCenterY = h / 2;

            float ratioX = w / bmpWidth;
            float ratioY = h / bmpHeight;
            ratio = Math.Max(ratioX, ratioY);

            g.DrawImage(bmp, oglCenterX - (bmpWidth / 2) * ratio, oglCenterY - (bmpHeight / 2) * ratio, bmpWidth * ratio, bmpHeight * ratio);
        }

        /// <summary>
        /// Only when a render context exists: the shading settings are refreshed first, then the
        /// capture surfaces are resized to the current size.
        /// </summary>
        private void RefreshRenderSurfaces()
        {
            if (renderContext == null)
                return;

            updateAllShadingSettings();
            ResizeCaptureSurfaces();
        }

        /// <summary>
        /// Picks one of four factor/units pairs: primary with variant uses LightPositionX and
        /// LightPositionY, primary alone uses LightIntensityA and LightIntensityB, variant alone
        /// uses LightOffsetY and LightOffsetZ, and neither uses LightPositionZ and LightOffsetX.
        /// The pair is applied only under OpenGL; other renderers ignore it.
        /// </summary>
        private void ApplyPolygonOffset(bool variant, bool primary)
        {
            float factor, units;

            if (primary)
            {
                if (variant)
                {
                    factor = LightPositionX;
                    units = LightPositionY;
                }
                else
                {
                    factor = LightIntensityA;
                    units = LightIntensityB;
                }
            }
            else if (variant)
            {
                factor = LightOffsetY;
                units = LightOffsetZ;
            }
            else
            {
                factor = LightPositionZ;
                units = LightOffsetX;
            }

            if (IsOpenGLRenderer())
                OpenGL.GlFunctions.PolygonOffset(factor, units);
        }

        /// <summary>
        /// Fills textureSlots with three label textures: slot 0 holds titleText at 20 pt monospace,
        /// and slots 1 and 2 hold footerText and tooltipText at 10 pt. Each text image is requested
        /// with Rotate180FlipX and disposed in a finally, even when texture creation throws. The
        /// context is made current first so the textures are created in it, and the fonts are
        /// disposed once all three textures exist.
        /// </summary>
        private void CreateLabelTextures()
        {
            devDept.Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.LoadFonts() started.");
            renderContext.MakeCurrent();
            textureSlots = new TextureBase[3];

            Font font = new Font(FontFamily.GenericMonospace.Name, 20);
            Font fontSmall = new Font(FontFamily.GenericMonospace.Name, 10);

            Image im = GetTextImage(titleText, font, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX, true);
            try
            {
                textureSlots[0] = renderContext.CreateTexture2D(im, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Linear, true, true, true, true);
            }
            finally
            {
                im?.Dispose();
            }

            Image im2 = GetTextImage(footerText, fontSmall, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX, true);
            try
            {
                textureSlots[1] = renderContext.CreateTexture2D(im2, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Linear, true, true, true, true);
            }
            finally
            {
                im2?.Dispose();
            }

            Image im3 = GetTextImage(tooltipText, fontSmall, Color.White, Color.Transparent, ContentAlignment.BottomLeft, RotateFlipType.Rotate180FlipX, true);
            try
            {
                textureSlots[2] = renderContext.CreateTexture2D(im3, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Linear, true, true, true, true);
            }
            finally
            {
                im3?.Dispose();
            }

            font.Dispose();
            fontSmall.Dispose();
            devDept.Diagnostic.Logger.Instance.Trace(InstanceId, "Environment.LoadFonts() ended.");
        }

        
        /// <summary>
        /// The order of these steps matters: ResizeViewports compares the current height with
        /// lastSize, so lastSize is updated only afterwards, inside the size guard below.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // A hidden control skips everything, so lastSize keeps the old size and the next
            // visible resize scales the zoom by the whole change.
            if (IsHidden())
                return;

            if (renderContext != null)
            {
                renderContext.MakeCurrent();
                // The render context is resized before the viewports and backgrounds are updated
                // for the new size.
                renderContext.Resize(Size);

                isHoverEnabled = true;
            }

            ResizeViewports();

            if (Viewports2 != null && Viewports2.Count != 0)
            {
                if (!Turbo.Enabled && !HasAnimationTimer())
                {
                    // A new EntityCache is allocated on the first counted resize or whenever it is
                    // missing; hoverDelay counts resizes only while neither Turbo nor an animation
                    // timer is active.
                    if (hoverDelay == 0 || EntityCache == null)
                        EntityCache = allocatePerViewportIsUpToDateArrayLast();
                    hoverDelay++;
                }

                RefreshUserInterfaceElements();
            }

            // A width or height of 2 px or less skips color setup, background compilation, surface
            // refresh and the lastSize update.
            if (GetWidth() > 2 && GetHeight() > 2 && Viewports != null)
            {
                for (int i = 0; i < Viewports2.Count; i++)
                {
                    Viewport vp = Viewports2[i];
                    vp.SetupViewportColors(GetHeight(), renderContext, false);

                    if (renderContext != null)
                        vp.CompileBackground();
                }

                RefreshRenderSurfaces();
                lastSize = Size;
            }

            // && binds tighter than ||, so this reads (!IsDesignMode() && !isZooming) ||
            // renderContext == null. The inner check still needs a render context, so a repaint is
            // requested only outside design mode, while not zooming, and with a context present.
            if (!IsDesignMode() && !isZooming || renderContext == null)
            {
                if (renderContext != null)
                {
                    Invalidate();
                    isSizeChanging = true;
                }
            }

            // With the native renderer, the back buffer is painted and swapped right away when
            // doRender is set; otherwise, when nativeExperimental is set, Refresh is called
            // instead.
            if (UsesNativeRenderer() && renderContext != null && GetWidth() > 2 && GetHeight() > 2)
            {
                if (doRender)
                {
                    PaintBackBuffer();
                    SwapBuffers();
                } else if (nativeExperimental)
                {
                    Refresh();
                }
            }

            #region WPF
            // After each resize the hover timer is stopped and restarted through StartDelayTimer.
            if (renderContext != null && hoverTimer != null)
            {
                hoverTimer.Stop();
                StartDelayTimer();
            }
            #endregion

            base.OnResize(e);
        }

        /// <summary>
        /// Builds a WPF opacity mask from one geometry per viewport: a rounded rectangle with a
        /// rectangular top, using borderOptions.CornerRadius. An opacity mask uses only the brush's
        /// alpha, so the blue fill just marks the visible areas, and everything outside the
        /// geometries turns transparent. A viewport that returns null still adds an empty
        /// PathGeometry to the group.
        /// </summary>
        protected void ApplyOpacityMask()
        {
            Media.DrawingBrush brush = new Media.DrawingBrush();
            Media.GeometryDrawing drawing = new Media.GeometryDrawing();
            Media.GeometryGroup group = new Media.GeometryGroup();

            for (int i = 0; i < Viewports2.Count; i++)
            {
                Media.PathGeometry geo = new Media.PathGeometry();
                Media.PathGeometry vpGeo = Viewports2[i].CreateRoundRectWithRectangularTop(borderOptions.CornerRadius);
                if (vpGeo != null)
                    geo.AddGeometry(vpGeo);
                group.Children.Add(geo);
            }

            drawing.Geometry = group;
            drawing.Brush = Media.Brushes.Blue;
            brush.Drawing = drawing;

            // Pixel snapping and aliased edges keep the mask edges on whole pixels.
            SnapsToDevicePixels = true;
            VisualEdgeMode = Media.EdgeMode.Aliased;
            OpacityMask = brush;
        }

        /// <summary>
        /// Skipped when there is no render context or the size is not positive; otherwise the
        /// current Size is passed along with whether antialiasing is enabled.
        /// </summary>
        private void ResizeCaptureSurfaces()
        {
            if (renderContext == null)
                return;

            if (GetWidth() <= 0 || GetHeight() <= 0)
                return;

            renderContext.ResizeSurfacesForCapture(Size, ControlData.IsAntiAliasingEnabled());
        }

        /// <summary>
        /// Returns the value stored in pendingResizeCount, which SetAntialiasSamples writes.
        /// </summary>
        internal int GetAntialiasSamples()
        {
            return pendingResizeCount;
        }

        /// <summary>
        /// With more than one viewport, the user-interface elements are refreshed and the
        /// environment updated; with zero or one, the value is only stored.
        /// </summary>
        internal void SetAntialiasSamples(int samples)
        {
            pendingResizeCount = samples;

            if (Viewports2.Count > 1)
            {
                RefreshUserInterfaceElements();
                UpdateEnvironment();
            }
        }

        #region protected void ResizeViewports()

        /// <summary>
        /// Multiplies each camera's ZoomFactor by the current height divided by lastSize.Height, so
        /// the zoom follows the vertical size. For example, going from a height of 400 to 600 gives
        /// a factor of 1.5, and a ZoomFactor of 2 becomes 3. Viewports whose own width or height is
        /// 2 px or less are skipped.
        /// </summary>
        protected void ResizeViewports()
        {
            if (Math.Min(GetWidth(), GetHeight()) <= 2 || Viewports == null)
                return;

            float zoomfactor = (float)GetHeight() / (float)lastSize.Height;

            for (int i = 0; i < Viewports2.Count; i++)
            {
                Viewport mvp = Viewports2[i];
                if (Math.Min(mvp.Size.Width, mvp.Size.Height) > 2)
                    mvp.Camera.ZoomFactor *= zoomfactor;
            }
        }

        #endregion

        /// <summary>
        /// A null vp applies the visual style to every viewport; with no viewports nothing happens.
        /// </summary>
        private void ApplyToViewports(Viewport vp)
        {
            if (Viewports.Count == 0)
                return;

            if (vp == null)
            {
                for (int i = 0; i < Viewports2.Count; i++)
                {
                    ApplyToViewport(Viewports2[i]);
                }
            } else
            {
                ApplyToViewport(vp);
            }    
        }

        /// <summary>
        /// Each toolbar of vp gets the style, and the progress bar gets it only when its
        /// ViewportIndex points at vp.
        /// </summary>
        private void ApplyToViewport(Viewport vp)
        {
            for (int i = 0; i < vp.ToolBars.Count; i++)
                vp.ToolBars[i].UpdateVisualStyle(this, vp);

            if (Viewports2[progressBar.ViewportIndex] == vp)
                progressBar.UpdateVisualStyle(this, vp);

        }

        /// <summary>
        /// Returns false when the control is not focusable or not enabled. With the native
        /// renderer, focus goes to this element; otherwise it goes to the hosted winFormsControl,
        /// and when that succeeds the given key event is replayed through OnKeyDown.
        /// </summary>
        public bool SetFocus(System.Windows.Input.KeyEventArgs keyEventArgs = null)
        {
            if (!this.Focusable || !this.IsEnabled)
                return false;

            if (UsesNativeRenderer())
                return this.Focus();

            // With isResizeDeferred set, the next OnLostFocus skips resetting keyboardHandler and
            // sceneHandler, once.
            isResizeDeferred = true;
            bool ret = this.winFormsControl.Focus();
            if (ret && keyEventArgs != null)
                OnKeyDown(keyEventArgs);

            return ret;
        }


        /// <summary>
        /// Ignored when neither the native renderer is used nor the element is hit-test visible.
        /// Otherwise it records focus, initializes the 3D mouse and refreshes the view.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (!UsesNativeRenderer() && !IsHitTestVisible)
                return;

            hasFocus = true;
            InitializeMouse3D();
            RefreshView2();

            base.OnGotFocus(e);
        }

        /// <summary>
        /// Follows the same guard as OnGotFocus; it clears hasFocus and requests a repaint.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (!UsesNativeRenderer() && !IsHitTestVisible)
                return;

            hasFocus = false;
            Invalidate();

            // isResizeDeferred is used up here: the handler reset is skipped once, and the flag is
            // cleared either way.
            if (!isResizeDeferred)
            {
                keyboardHandler.Reset();
                sceneHandler.Reset();
            }

            isResizeDeferred = false;

            base.OnLostFocus(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Clears hover effects on the active viewport: the view cube's picked entity, highlighted
        /// buttons on visible toolbars, and a highlighted progress-bar cancel button. In
        /// magnifying-glass mode the glass shows its screen area again. The control repaints and
        /// swaps buffers directly only when something changed and the fps display is off.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            bool mustRepaint = false;

            if (Viewports2.Count > 0)
            {
                ViewCubeIcon viewCubeIcon = GetActiveViewport().ViewCubeIcon;

                if (viewCubeIcon != null
                        && viewCubeIcon.Visible
                            && viewCubeIcon.PickedEntity != null)
                {
                    viewCubeIcon.PickedEntity = null;
                    mustRepaint = true;
                }

                foreach (ToolBar toolBar in GetActiveViewport().ToolBars)
                {
                    if (toolBar.Visible)
                    {
                        foreach (ToolBarButton button in toolBar.Buttons)
                        {
                            if (button.GetState() == ToolBarButton.ToolBarButtonState.Highlighted)
                            {
                                button.SetState(ToolBarButton.ToolBarButtonState.Normal);
                                mustRepaint = true;
                            }
                        }
                    }
                }

                if (ProgressBar != null
                    && ProgressBar.IsVisible()
                        && ProgressBar.CancelButton.Visible                            
                            && progressBar.CancelButton.GetState() == ToolBarButton.ToolBarButtonState.Highlighted)
                {
                    progressBar.CancelButton.SetState(ToolBarButton.ToolBarButtonState.Normal);
                    mustRepaint = true;
                }
            }

            if (ActionMode == actionType.MagnifyingGlass)
            {
                MagnifyingGlass.SetScreenAreaVisibility(true);
                mustRepaint = true;
            }

            if (mustRepaint && !isFpsVisible)
            {
                this.PaintBackBuffer();
                SwapBuffers();
            }
        }

        /// <summary>
        /// Normalizes two corners so that first is top-left and second bottom-right. For example,
        /// (50,10) and (20,40) become (20,10) and (50,40).
        /// </summary>
        internal static void OrderCorners(ref Point first, ref Point second)
        {
            int l = Math.Min(first.X, second.X);
            int t = Math.Min(first.Y, second.Y);
            int r = Math.Max(first.X, second.X);
            int b = Math.Max(first.Y, second.Y);

            first.X = l;
            first.Y = t;
            second.X = r;
            second.Y = b;
        }
        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void FireProgressChanged(ProgressChangedEventArgs e)
        {
            progressChangedHandler?.Invoke(this, e);
        }

        #region Save


        #region internal static void WriteSceneFile(Stream stream, string fileName, Model mw, Drawings dw, FileSerializer filehandler)

        /// <summary>
        /// Either environment may be null. Each non-null one has its ActionMode set to None and a
        /// wait cursor shown while writing, and both are restored in the finally even when writing
        /// throws.
        /// </summary>
        internal static void WriteSceneFile(Stream stream, string fileName, Model mw, Drawings dw, FileSerializer filehandler)
        {
            Environment.actionType? currentActionMode1 = null;
            Environment.CursorContainer? oldModelCursor = null;
            Environment.actionType? currentActionMode2 = null;
            Environment.CursorContainer? oldDrawingsCursor = null;

            if (mw != null)
            {
                currentActionMode1 = mw.ActionMode;
                mw.ActionMode = Environment.actionType.None;
                oldModelCursor = mw.UpdateCursor(cursorType.Wait);
            }
            if (dw != null)
            {
                currentActionMode2 = dw.ActionMode;
                dw.ActionMode = Environment.actionType.None;
                oldDrawingsCursor = dw.UpdateCursor(cursorType.Wait);
            }

            try
            {
                WriteFile wf;

                // A non-null stream takes precedence; fileName is used only when stream is null.
                if (stream != null)
                    wf = new WriteFile(new WriteFileParams(mw, dw), stream, filehandler);
                else
                    wf = new WriteFile(new WriteFileParams(mw, dw), fileName, filehandler);
                wf.DoWork();
            }
            finally
            {
                if (mw != null)
                {
                    // The saved cursor and action mode were set in the same mw != null branch
                    // above, so Value is present here.
                    mw.RestoreCursors(oldModelCursor.Value);
                    mw.ActionMode = currentActionMode1.Value;
                }
                if (dw != null)
                {
                    dw.RestoreCursors(oldDrawingsCursor.Value);
                    dw.ActionMode = currentActionMode2.Value;
                }
            }
        }

        #endregion


        #endregion

        #region Open

        #region internal static void ReadSceneFile(Stream stream, Model mw, Drawings dw, FileSerializer filehandler)

        /// <summary>
        /// Each given environment is cleared before reading, so its previous content is gone even
        /// if reading then fails. The model receives the read entities and Units, and the drawings
        /// receive theirs through AddToDrawings. Cursors and action modes are restored in the
        /// finally.
        /// </summary>
        internal static void ReadSceneFile(Stream stream, Model mw, Drawings dw, FileSerializer filehandler)
        {
            Environment.actionType? currentActionMode1 = null;
            Environment.CursorContainer? oldModelCursor = null;
            Environment.actionType? currentActionMode2 = null;
            Environment.CursorContainer? oldDrawingsCursor = null;

            if (mw != null)
            {
                currentActionMode1 = mw.ActionMode;
                oldModelCursor = mw.UpdateCursor(cursorType.Wait);
                mw.ActionMode = Environment.actionType.None;
                mw.Clear();
            }
            if (dw != null)
            {
                currentActionMode2 = dw.ActionMode;
                oldDrawingsCursor = dw.UpdateCursor(cursorType.Wait);
                dw.ActionMode = Environment.actionType.None;
                dw.Clear();
            }

            try
            {
                ReadFile rf = new ReadFile(stream, filehandler, false);
                rf.DoWork();

                if (mw != null)
                {
                    rf.AddToScene(mw);
                    mw.Units = rf.Units;
                }

                if (dw != null)
                    rf.AddToDrawings(dw);
            }
            finally
            {
                if (mw != null)
                {
                    mw.RestoreCursors(oldModelCursor.Value);
                    mw.ActionMode = currentActionMode1.Value;
                }
                if (dw != null)
                {
                    dw.RestoreCursors(oldDrawingsCursor.Value);
                    dw.ActionMode = currentActionMode2.Value;
                }
            }
        }

        #endregion

        #endregion


        #region Save/LoadScene

        #region private SaveScene methods


        /// <summary>
        /// FileInfo.Create creates the file or overwrites an existing one. Any failure is rethrown
        /// as an EyeshotException whose message is ErrSaving followed by the exception text, and
        /// the stream is closed in the finally.
        /// </summary>
        [Obsolete("This method is deprecated, use SaveFile instead.")]
        public virtual void SaveScene(string fileName)
        {
            Stream stream = null;

            try
            {
                FileInfo fi = new FileInfo(fileName);
                stream = fi.Create();
                SerializeScene(stream);
            }
            catch (Exception exc)
            {
                throw new EyeshotException(Layouts.Layout.ErrSaving + exc);
            }
            finally
            {
                stream?.Close();
            }
        }

        /// <summary>
        /// The caller's stream is left open; only failures are wrapped in an EyeshotException.
        /// </summary>
        [Obsolete("This method is deprecated, use SaveFile instead.")]
        public virtual void SaveScene(Stream stream)
        {
            try
            {
                SerializeScene(stream);
            }
            catch (Exception exc)
            {
                throw new EyeshotException(Layouts.Layout.ErrSaving + exc);
            }
        }

        #region private void SerializeScene(Stream stream)

        /// <summary>
        /// Clears the current block and the action mode, shows a wait cursor, then writes five
        /// objects in a fixed order: Materials, LayerTable, textStyleCollection,
        /// lineTypeCollection, activeBlocks. DeserializeScene reads them back in the same order and
        /// casts each one, so the two methods have to change together.
        /// </summary>
        private void SerializeScene(Stream stream)
        {
            SetCurrent(null, true);
            ActionMode = actionType.None;

            Environment.CursorContainer oldModelCursor = UpdateCursor(cursorType.Wait);
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, Materials);
                bf.Serialize(stream, LayerTable);
                bf.Serialize(stream, textStyleCollection);
                bf.Serialize(stream, lineTypeCollection);
                bf.Serialize(stream, activeBlocks);
            }
            finally
            {
                RestoreCursors(oldModelCursor);
            }
        }
        #endregion
        #endregion

        #region private OpenScene methods


        /// <summary>
        /// Opens the file read-only and wraps any failure in an EyeshotException whose message is
        /// ErrOpening followed by the exception text; the stream is closed in the finally.
        /// </summary>
        [Obsolete("This method is deprecated, use OpenFile instead.")]
        public virtual void LoadScene(string fileName)
        {
            Stream stream = null;

            try
            {
                FileInfo fi = new FileInfo(fileName);
                stream = fi.OpenRead();
                DeserializeScene(stream);
            }
            catch (Exception exc)
            {
                throw new EyeshotException(Layouts.Layout.ErrOpening + exc);
            }
            finally
            {
                stream?.Close();
            }
        }

        [Obsolete("This method is deprecated, use OpenFile instead.")]
        public virtual void LoadScene(Stream stream)
        {
            try
            {
                DeserializeScene(stream);
            }
            catch (Exception exc)
            {
                throw new EyeshotException(Layouts.Layout.ErrOpening + exc);
            }
        }

        #region private void DeserializeScene(Stream stream)
        /// <summary>
        /// Blocks and materials are cleared before reading, so a failed read leaves them empty. The
        /// five objects are read in the order SerializeScene wrote them, and a mismatch makes a
        /// cast throw, which LoadScene wraps. After loading, materials are bound to this
        /// environment, IsRecordingBlock is set, and bounding boxes are set up for every viewport.
        /// </summary>
        private void DeserializeScene(Stream stream)
        {
            ActionMode = actionType.None;
            activeBlocks.Clear();
            Materials.Clear();

            Environment.CursorContainer oldModelCursor = UpdateCursor(cursorType.Wait);
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // With this binder set, every type named in the stream goes through
                // SceneBinder.BindToType before it is created.
                bf.Binder = new SceneBinder();

                this.Materials2 = (MaterialKeyedCollection)bf.Deserialize(stream);
                this.Layers = (LayerKeyedCollection)bf.Deserialize(stream);
                this.TextStyles = (TextStyleKeyedCollection)bf.Deserialize(stream);
                this.LineTypes = (LineTypeKeyedCollection)bf.Deserialize(stream);
                this.Blocks = (BlockKeyedCollection)bf.Deserialize(stream);

                this.Materials.SetInternalModelPointGlobal(this);

                IsRecordingBlock = true;
                setupviewportsAndEntitiesBoundingBox(this.Viewports2.Count);
            }
            finally
            {
                RestoreCursors(oldModelCursor);
            }
        }

        /// <summary>
        /// Resolves types by name only; the assemblyName given by the stream is ignored.
        /// </summary>
        private sealed class SceneBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Types are resolved only from the library and System.Drawing, or from the core library when they are
            /// primitives, strings, arrays, string comparers or generic collections. Anything else throws, which ends the load.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The library assembly is searched first, then the System.Drawing assembly, and
                // the first match is used.
                Type type = typeof(Environment).Assembly.GetType(typeName, false) ?? typeof(Color).Assembly.GetType(typeName, false);
                if (type != null)
                    return type;
                type = typeof(object).Assembly.GetType(typeName, false);
                // For example, System.Int32 passes as a primitive and System.String passes by its
                // own test, while System.Guid, which is neither primitive nor generic, throws.
                if (type != null && (type.IsPrimitive || type.IsArray || type == typeof(string) || typeof(StringComparer).IsAssignableFrom(type) || (type.IsGenericType && type.Namespace.StartsWith("System.Collections", StringComparison.Ordinal))))
                    return type;
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in scene: " + typeName);
            }
        }
        #endregion

        #endregion
        #endregion

        #region EvaluateBoundingBox
        #region public static void EvaluateBoundingBox(ICollection<Entities.Entity> entList, out Point3D globalMin, out Point3D globalMax)

        /// <summary>
        /// Starts from Point3D.MaxValue and Point3D.MinValue and widens each axis using every
        /// entity's BoxMin and BoxMax. Boxes (0,0,0)-(1,1,1) and (-2,0.5,0)-(0.5,3,1) give
        /// (-2,0,0)-(1,3,1). An empty list leaves the minimum at MaxValue and the maximum at
        /// MinValue.
        /// </summary>
        public static void EvaluateBoundingBox(ICollection<Entities.Entity> entList, out Point3D globalMin, out Point3D globalMax)
        {
            globalMin = Point3D.MaxValue;
            globalMax = Point3D.MinValue;

            foreach (Entities.Entity ent in entList)
            {
                if (ent.BoxMin.X < globalMin.X) globalMin.X = ent.BoxMin.X;
                if (ent.BoxMax.X > globalMax.X) globalMax.X = ent.BoxMax.X;
                if (ent.BoxMin.Y < globalMin.Y) globalMin.Y = ent.BoxMin.Y;
                if (ent.BoxMax.Y > globalMax.Y) globalMax.Y = ent.BoxMax.Y;
                if (ent.BoxMin.Z < globalMin.Z) globalMin.Z = ent.BoxMin.Z;
                if (ent.BoxMax.Z > globalMax.Z) globalMax.Z = ent.BoxMax.Z;
            }
        }


        #endregion
        #endregion

        /// <summary>
        /// Signals the object that initialization is starting.
        /// </summary>
        public override void BeginInit()
        {
            // In design mode the static switches are set to false for the duration of
            // initialization. isSelectionBoxVisible makes RenderDesignBitmap return false until
            // EndInit.
            if (IsDesignMode())
                SetStaticRaiseEvents(false);

            isSelectionBoxVisible = true;
        }

        /// <summary>
        /// Signals the object that initialization is complete.
        /// </summary>
        public override void EndInit()
        {
            isSelectionBoxVisible = false;
            // Recording the size here makes the first ResizeViewports scale relative to the size
            // at the end of initialization.
            lastSize = Size;
        }

        /// <summary>
        /// With suspend true, the switches are set to false only if ShowDefaultGrid is already
        /// true, and ShowDefaultGrid then becomes false, so later SetStaticRaiseEvents calls do
        /// nothing. With suspend false, ShowDefaultGrid is set first so that the switches can be
        /// set to true.
        /// </summary>
        public static void SuspendDesigner(bool suspend)
        {
            if (!suspend)
                ShowDefaultGrid = true;
            SetStaticRaiseEvents(!suspend);
            ShowDefaultGrid = !suspend;
        }

        internal static void SetStaticRaiseEvents(bool allowSelect)
        {
            // Nothing changes while ShowDefaultGrid is false; otherwise allowSelect is written to
            // each of the static switches below.
            if (!ShowDefaultGrid)
                return;

            DisposableBase.globalDisposeCheckSuspended = allowSelect;
            BorderSettings.OnBorderSettingsChangedSuspended = allowSelect;
            BackgroundSettings.RaiseEventEnabled = allowSelect;
            DisposableBase.globalDisposeCheckSuspended = allowSelect;
            BoundingBox.cacheguardCheckSuspended = allowSelect;
            CameraBase.RaiseEventEnabled = allowSelect;
        }
    }
}
