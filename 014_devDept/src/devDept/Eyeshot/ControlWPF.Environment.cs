/*
 * Exposes rendering-context details and performance settings as designer-visible properties, draws
 * text and images as screen-space textured quads, and drives how viewports are repainted. Text
 * goes from string to GDI+ bitmap (RenderTextBitmap or GetTextOutlinedImage), is optionally
 * cropped on the right, becomes a temporary texture, and is placed by DrawTextureQuad using an
 * alignment-derived origin. Font character definitions are cached per font family in FontDataCache
 * and rebuilt by ClearCharDefs. The repaint path shares CycleViewports and LastIndex: Invalidate
 * flags every viewport as stale, RedrawView redraws the other viewports once and saves the surface
 * with ReadBackBuffer, and RedrawViewport restores that saved surface with CopyBackBuffer before
 * painting a single viewport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Collections;
using Drawing = System.Drawing;
using Media = System.Windows.Media;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Collections.Design;
using System.Drawing.Design;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.
        /// </summary>
        [Category("Environment - Initialization"), Description("Gets or sets the number of desired samples for Full Screen Anti-Aliasing. The Full Screen Anti-alasing can be set with the AskForAntiAliasing property.")]
        public antialiasingSamplesNumberType AntiAliasingSamples
        {
            // The sample count is stored on controlData rather than on this control.
            get { return controlData.antialiasingSamples; }
            set { controlData.antialiasingSamples = value; }
        }
        private bool HasNonDefaultAntiAliasing()
        {
            // Reports whether the sample count differs from the x4 value that ResetAntiAliasing2
            // restores.
            return AntiAliasingSamples != antialiasingSamplesNumberType.x4;
        }
        private void ResetAntiAliasing2()
        {
            AntiAliasingSamples = antialiasingSamplesNumberType.x4;
        }

        /// <summary>
        /// OpenGL renderer vendor.
        /// </summary>
        [Category("Environment - OpenGL"), Description("The company responsible for this GL implementation. This name does not change from release to release.")]
        public string RendererVendor
        {
            get
            {
                // The vendor string exists only on the OpenGL context, so a Direct3D context
                // yields an empty string instead of a failing cast.
                if (renderContext.IsDirect3D)
                    return String.Empty;
                return ((OglRenderContext)renderContext).OpenglVendor;
            }
        }

        /// <summary>
        /// OpenGL shading language version.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Version ShadingLanguageVersion
        {
            get
            {
                // Under Direct3D the result is a default Version, which is 0.0, not null.
                if (!renderContext.IsDirect3D)
                    return ((OglRenderContext)renderContext).ShadingLanguageVersion;
                return new Version();
            }
        }

        /// <summary>
        /// OpenGL extension listing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string OpenglExtensions
        {
            get
            {
                // Same Direct3D guard as RendererVendor: the cast is valid only for an OpenGL
                // context.
                if (renderContext.IsDirect3D)
                    return String.Empty;
                return ((OglRenderContext)renderContext).OpenglExtensions;
            }
        }

        /// <summary>
        /// Gets the maximum texture size allowed on current OpenGL implementation (in pixel).
        /// </summary>
        [Category("Environment - Graphics"), Description("The maximum texture size allowed on current OpenGL implementation (in pixel).")]
        public int MaxTextureSize
        {
            // Asks the render context on every read; nothing is cached here.
            get { return renderContext.MaxTextureSize(); }
        }

        /// <summary>
        /// OpenGL renderer name.
        /// </summary>
        [Category("Environment - Graphics"), Description("Name of the renderer. This name is typically specific to a particular configuration of a hardware platform. It does not change from release to release.")]
        public string RendererName
        {
            // Trailing NUL characters from the native string are trimmed, so "ABC\0\0" is returned
            // as "ABC".
            get { return renderContext.RendererName.TrimEnd(new char[] { '\0' }); }
        }


        /// <summary>
        /// OpenGL renderer version.
        /// </summary>
        [Category("Environment - Graphics"), Description("Renderer version.")]
        public Version RendererVersion
        {
            get { return renderContext.RendererVersion; }
        }


        /// <summary>
        /// If true, entities with a size on screen less than SmallSize are not drawn.
        /// </summary>
        [Category("Environment - Performance"), Description("If true, entities with a size on screen less than SmallSize are not drawn.")]
        public bool HideSmall
        {
            // A thin wrapper over HideSmallEnabled; IsHideSmall and ResetHideSmall read and reset
            // the same flag, whose default is false.
            get { return HideSmallEnabled; }
            set { HideSmallEnabled = value; }
        }

        private bool IsHideSmall()
        {
            return HideSmallEnabled;
        }

        internal void ResetHideSmall()
        {
            HideSmallEnabled = false;
        }

        /// <summary>
        /// Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.
        /// </summary>
        [Category("Environment - Performance"), Description("Gets or sets the maximum number of pattern repetitions allowed between two vertices of a curve.")]
        public int MaxPatternRepetitions
        {
            // Stored in the antialiasSamples field; IsPatternRepetitionLimitChanged and
            // ResetPatternRepetitionLimit compare against and restore the same field.
            get { return antialiasSamples; }
            set { antialiasSamples = value; }
        }

        private bool IsPatternRepetitionLimitChanged()
        {
            // Any value other than the 1000 from DefaultPatternRepetitionLimit counts as changed.
            return antialiasSamples != DefaultPatternRepetitionLimit();
        }

        internal void ResetPatternRepetitionLimit()
        {
            MaxPatternRepetitions = DefaultPatternRepetitionLimit();
        }

        /// <summary>
        /// One shared source for the default, so the comparison and the reset cannot disagree.
        /// </summary>
        static private int DefaultPatternRepetitionLimit()
        {
            return 1000;
        }


        /// <summary>
        /// Gets or sets the size (in pixel) of small entities.
        /// </summary>
        [Category("Environment - Performance"), Description("Gets or sets the size (in pixel) of small entities.")]
        public int SmallSize
        {
            // The pixel size is kept in dragThreshold; its default is 10, as used by the two
            // helpers below.
            get { return dragThreshold; }
            set { dragThreshold = value; }
        }

        private bool IsSmallEntitySizeChanged()
        {
            // The literal 10 appears both here and in ResetSmallEntitySize, so changing the
            // default means editing both places.
            return dragThreshold != 10;
        }

        internal void ResetSmallEntitySize()
        {
            dragThreshold = 10;
        }

        /// <summary>
        /// Gets or sets the modality used by IsInFrustum() method.
        /// </summary>
        [Category("Environment - Performance"), Description("Gets or sets the modality used by IsInFrustum() method.")]
        public Camera.perspectiveFitType IsInFrustumMode
        {
            // Backed by frustumMode, whose default is Quick according to the two helpers below.
            get { return frustumMode; }
            set { frustumMode = value; }
        }

        private bool IsFrustumModeNotDefault()
        {
            return frustumMode != Camera.perspectiveFitType.Quick;
        }

        internal void ResetFrustumMode()
        {
            frustumMode = Camera.perspectiveFitType.Quick;
        }


        internal Drawing.Color GetDefaultColor()
        {
            // Reads the dependency property, so the value reflects bindings and styles as well as
            // direct sets.
            return (Drawing.Color)GetValue(DefaultColorProperty);
        }
        internal void SetDefaultColor(Drawing.Color color)
        {
            // SetCurrentValue changes the effective value without replacing a binding or other
            // value source on DefaultColorProperty.
            SetCurrentValue(DefaultColorProperty, color);
        }

        /// <summary>
        /// Property-changed callback for DefaultColorProperty; it copies the new color into
        /// defaultBackground, which the rest of the class reads.
        /// </summary>
        private static void OnDefaultColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var environment = (Environment)d;

            Drawing.Color defaultColor = (Drawing.Color)e.NewValue;

            environment.defaultBackground = defaultColor;

            // The repaint is requested only when AutoRefresh is on; otherwise the new color
            // appears on the next paint.
            if (environment.AutoRefresh)
                environment.Invalidate();
        }

        /// <summary>
        /// Gets/Sets hidden lines drawing settings.
        /// </summary>
        internal HiddenLinesSettings GetHiddenLinesSettings()
        {
            return HiddenLines;
        }
        internal void SetHiddenLinesSettings(HiddenLinesSettings value)
        {
            // Stores the settings first so that the compile step and UpdateEnvironment both see
            // the new value.
            HiddenLines = value;
            // User-interface elements can only be compiled once a render context exists; before
            // that, only UpdateEnvironment runs.
            if (renderContext != null)
                CompileUserInterfaceElements();

            UpdateEnvironment();
        }
        internal static HiddenLinesSettings CreateHiddenLinesSettings()
        {
            return new HiddenLinesSettings();
        }

        /// <summary>
        /// Maps a toolbar button press to an action mode or to a one-shot command.
        /// HiddenLinesEnabled is set true for the length of the handler and set back to false at
        /// the end.
        /// </summary>
        internal void OnToolBarButtonClick(object sender, EventArgs e)
        {
            HiddenLinesEnabled = true;

            // ok marks the buttons that switch an interactive mode; only those reach the
            // ActionMode logic at the end.
            bool ok = false;
            // Stays None when a mode button is released, so the shared tail can tell a press from
            // a release.
            actionType actionMode = actionType.None;

            var tsb = (ToolBarButton)sender;

            if (tsb is ZoomWindowToolBarButton)
            {
                if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                    actionMode = actionType.ZoomWindow;
                // Zoom window and magnifying glass are handled whatever the zoom settings; zoom,
                // pan and rotate below act only when their settings are enabled.
                ok = true;
            }
            else if (tsb is MagnifyingGlassToolBarButton)
            {
                if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                    actionMode = actionType.MagnifyingGlass;
                ok = true;
            }
            else if (tsb is ZoomToolBarButton)
            {
                // When zoom is disabled, ok stays false and the click has no effect, not even a
                // button reset.
                if (GetZoomSettings().Enabled)
                {
                    if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                        actionMode = actionType.Zoom;
                    ok = true;
                }
            }
            else if (tsb is PanToolBarButton)
            {
                if (GetPanSettings().Enabled)
                {
                    if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                        actionMode = actionType.Pan;
                    ok = true;
                }
            }
            else if (tsb is RotateToolBarButton)
            {
                if (GetRotateSettings().Enabled)
                {
                    if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                        actionMode = actionType.Rotate;
                    ok = true;
                }
            }
            else if (tsb is ZoomFitToolBarButton)
            {
                // Zoom fit is a one-shot command: it runs on press and then calls ActivateButton
                // so the button does not stay selected as a mode.
                if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                {
                    ZoomFit();
                    tsb.CommonToolBar.ActivateButton(this);
                }
            }
            else if (tsb is HomeToolBarButton)
            {
                if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                {
                    // Restores the initial view of the active viewport, animated according to
                    // AnimateCamera.
                    SetView(GetViewports()[GetActiveViewportIndex()].InitialView, true, AnimateCamera);
                    tsb.CommonToolBar.ActivateButton(this);
                }
            }
            else if (tsb is ShareToolBarButton)
            {
                if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                {
                    // Shows a fixed message and resets the button; no sharing is performed.
                    System.Windows.MessageBox.Show("This feature is not available", "Eyeshot");
                    tsb.CommonToolBar.ActivateButton(this);
                }
            }

            // A pressed mode button sets ActionMode; a released one calls ActivateButton on the
            // toolbar instead.
            if (ok)
            {
                if (tsb.ButtonState == ToolBarButton.buttonState.Pressed)
                    ActionMode = actionMode;
                else
                    tsb.CommonToolBar.ActivateButton(this);
            }

            // Cleared on every path through the handler, including buttons that matched no branch.
            HiddenLinesEnabled = false;
        }

        /// <summary>
        /// Progress bar settings.
        /// </summary>
        [Category("Environment - User Interface"), Description("Progress bar settings.")]
        public ProgressBar ProgressBar
        {
            get
            {
                return progressBarControl;
            }
            set
            {
                // The previous bar is removed as a logical child before the new one is added, so
                // the control never holds both.
                if (progressBarControl != null)
                    RemoveLogicalChild(progressBarControl);

                AddLogicalChild(value);

                progressBarControl = value;
                // ParentEnvironment is assigned before Initialize, so the bar can reach its
                // environment during initialization.
                progressBarControl.ParentEnvironment = this;
                progressBarControl.Initialize(this, null);

                // Called after the new bar is attached, so the environment updates with the new
                // bar in place.
                UpdateEnvironment();
            }
        }
        private bool IsProgressBarActive()
        {
            // The bar itself decides whether its settings differ from the defaults.
            return progressBarControl.ShouldSerialize();
        }
        internal void CreateProgressBar()
        {
            // Builds a default bar without the logical-child registration or the Initialize call
            // that the ProgressBar setter performs.
            progressBarControl = new ProgressBar();
            progressBarControl.ParentEnvironment = this;

            UpdateEnvironment();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the normals of a mesh.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowNormals
        {
            // This property reads and writes DrawSelectionOverlay, not a separate field.
            get { return DrawSelectionOverlay; }
            set { DrawSelectionOverlay = value; }
        }

        /// <summary>
        /// Frames per second.
        /// </summary>
        [Browsable(false)]
        public float FramesPerSecond
        {
            // Read-only; the fps value is set elsewhere in the class.
            get { return fps; }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Draws a string using a specific Font, Color and alignment. The "text" parameter supports the same formatting as System.Drawing.Graphics.DrawString.
        /// </summary>
        /// <param name="x">Coordinate of the point of insertion.</param>
        /// <param name="y">Coordinate of the point of insertion.</param>
        /// <param name="text">The string to be drawn.</param>
        ///<param name="textFont">The System.Drawing.Font that defines the type and visual attributes of the text.</param> 
        ///<param name="textColor">The System.Drawing.Color that defines the color of the text.</param> 
        ///<param name="textAlign">The System.Drawing.ContentAlignment enumeration that defines the alignment of the text.</param>
        /// <returns>The size of the drawn text.</returns>
        protected internal Drawing.Size DrawText(int x, int y, string text, Drawing.Font textFont, Drawing.Color textColor, Drawing.ContentAlignment textAlign)
        {
            // Color.Empty has alpha 0, so the background stays transparent and GetTextImage trims
            // by alpha instead of by color.
            return DrawText(x, y, text, textFont, textColor, Drawing.Color.Empty, textAlign);
        }


        /// <summary>
        /// Draws a string using a specific Font, Color and alignment. The "text" parameter supports the same formatting as System.Drawing.Graphics.DrawString.
        /// </summary>
        /// <param name="x">Coordinate of the point of insertion.</param>
        /// <param name="y">Coordinate of the point of insertion.</param>
        /// <param name="text">The string to be drawn.</param>
        /// <param name="textFont">The System.Drawing.Font that defines the type and visual attributes of the text.</param>
        /// <param name="textColor">The System.Drawing.Color that defines the color of the text.</param>
        /// <param name="fillColor">The System.Drawing.Color that defines the color of the text background.</param>
        /// <param name="textAlign">The System.Drawing.ContentAlignment enumeration that defines the alignment of the text.</param>
        /// <returns>The size of the drawn text.</returns>
        protected internal Drawing.Size DrawText(int x, int y, string text, Drawing.Font textFont, Drawing.Color textColor, Drawing.Color fillColor, Drawing.ContentAlignment textAlign)
        {
            // Rotate180FlipX is the same transform as a plain vertical flip, so the columns of the
            // text image keep their left-to-right order.
            return DrawText(x, y, text, textFont, textColor, fillColor, textAlign, Drawing.RotateFlipType.Rotate180FlipX);
        }

        protected internal Drawing.Size DrawText(int x, int y, string text, Drawing.Font textFont, Drawing.Color textColor, Drawing.Color fillColor, Drawing.ContentAlignment textAlign, Drawing.RotateFlipType rotateFlip)
        {
            Drawing.Rectangle rec;
            // rec receives the screen rectangle the quad covered; only its size is returned.
            DrawTextToRectangle(x, y, text, textFont, textColor, fillColor, textAlign, rotateFlip, out rec);
            return rec.Size;
        }

        internal void DrawTextToRectangle(int x, int y, string text, Drawing.Font textFont, Drawing.Color textColor, Drawing.Color fillColor, Drawing.ContentAlignment textAlign, Drawing.RotateFlipType rotateFlip, out Drawing.Rectangle rec)
        {
            // The bitmap is only needed until it has been uploaded as a texture, so it is disposed
            // right after drawing.
            Drawing.Bitmap bitmap = GetTextImage(text, textFont, textColor, fillColor, textAlign, rotateFlip);
            DrawTextBitmap(bitmap, x, y, textAlign, out rec);
            bitmap.Dispose();
        }

        private void DrawTextBitmap(Drawing.Bitmap bitmap, int x, int y, Drawing.ContentAlignment textAlign, out Drawing.Rectangle rec)
        {
            // A new texture is created for each call and disposed right after drawing, so text is
            // not cached between frames.
            var texture = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, true, true, true);

            // DrawTextureQuad changes the shader and blend state; pushing both here and popping
            // them in reverse order restores the caller's state.
            renderContext.PushShader();
            renderContext.PushBlendState();
            DrawTextureQuad(renderContext, texture, x, y, textAlign, false, true, out rec);
            renderContext.PopBlendState();
            renderContext.PopShader();

            texture.Dispose();
        }

        /// <summary>
        /// Draws text image.
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="font">Font</param> 
        /// <param name="color">Foreground color</param>
        /// <param name="fillColor">Background color</param> 
        /// <param name="textAlign">Text alignment</param> 
        /// <param name="rotateFlip">Text rotation and flip</param> 
        /// <param name="antialias">Antialias setting</param>
        protected System.Drawing.Bitmap GetTextImage(string text, System.Drawing.Font font, System.Drawing.Color color, System.Drawing.Color fillColor, System.Drawing.ContentAlignment textAlign, System.Drawing.RotateFlipType rotateFlip, bool antialias = true)
        {
            // Compared as ARGB integers so that named and unnamed colors with the same channels
            // match; identical colors would make the text invisible and would defeat the trimming
            // below.
            if (color.ToArgb() == fillColor.ToArgb())
                throw new EyeshotException("Foreground color same as background color.");

            // The control's window handle is passed for measuring; no outline is drawn on this
            // path.
            Drawing.Bitmap bitmap = RenderTextBitmap(text, font, color, fillColor, GetControlHandle(), rotateFlip, antialias, false, default(Drawing.Color));

            // The bitmap is cropped when the background is not fully transparent or the alignment
            // is not a left one. For center and right alignments, GetAlignedOrigin subtracts the
            // bitmap width, so trailing blank columns would shift the visible text.
            if (fillColor.A > 0 || (textAlign != System.Drawing.ContentAlignment.BottomLeft && textAlign != System.Drawing.ContentAlignment.MiddleLeft && textAlign != System.Drawing.ContentAlignment.TopLeft))
                TrimBitmapRight(ref bitmap, fillColor);

            return bitmap;
        }

        /// <summary>
        /// Crops a bitmap to the columns that hold non-matte pixels, with one column of margin on
        /// each side. With a transparent matte only the alpha byte is tested; otherwise all four
        /// channels are compared.
        /// </summary>
        private static void TrimBitmapLeft(ref Drawing.Bitmap source, Drawing.Color matte)
        {
            // Get image reference, extract pixels
            int rowBytes;
            int stride;
            // Pixels arrive as 32-bit ARGB, which is stored as B, G, R, A byte order in memory;
            // rowBytes excludes any stride padding at the end of a row.
            var pixels = GetBitmapBytes(source, out rowBytes, out stride);

            int offset = 0; // Offset of the first pixel of the current row
            int lastCol = 0;
            // firstCol starts beyond the last pixel so that the first hit lowers it; lastCol
            // starts at 0 so that any hit raises it.
            int firstCol = rowBytes;

            if (matte.A == 0)
            {
                for (int row = 0; row < source.Height; row++)
                {
                    int alphaOffset = offset + 3; // alpha byte of the current pixel
                    for (int col = 0; col < rowBytes; col += 4, alphaOffset += 4)
                    {
                        if (pixels[alphaOffset] != 0) // If alpha is set
                        {
                            // Keep track of min, max so we can copy the pixels we want and toss the rest
                            if (col > lastCol)
                                lastCol = col;
                            if (col < firstCol)
                                firstCol = col;
                        }
                    }
                    // Rows advance by stride, not by rowBytes, because a locked row can be padded.
                    offset = offset + stride;
                }
            }
            else
            {
                for (int y = 0; y < source.Height; y++)
                {
                    int offsetY = offset;
                    for (int x = 0; x < rowBytes; x += 4, offsetY += 4)
                    {
                        byte blue = pixels[offsetY];
                        byte green = pixels[offsetY + 1];
                        byte red = pixels[offsetY + 2];
                        byte alpha = pixels[offsetY + 3];

                        // Pixel is different than matte
                        if (red != matte.R || green != matte.G || blue != matte.B || alpha != matte.A)
                        {
                            if (x > lastCol) lastCol = x;
                            if (x < firstCol) firstCol = x;
                        }
                    }
                    offset = offset + stride;
                }
            }

            // Convert from bytes to pixels
            firstCol /= 4;
            // The bounds are byte offsets of pixel starts, so dividing by 4 gives pixel indices;
            // for example bytes 40 and 400 become pixels 10 and 100.
            lastCol /= 4;

            firstCol--;
            // Adds a one-pixel margin: 10 and 100 become 9 and 101, giving a width of 101 - 9 =
            // 92.
            lastCol++;

            // The image is cropped when either bound lies inside the image; otherwise the source
            // is kept as it is.
            if ((lastCol > 0 && lastCol < source.Width) || (firstCol > 0 && firstCol < source.Width))
            {
                Drawing.Bitmap tempBitmap = new Drawing.Bitmap(lastCol - firstCol, source.Height, source.PixelFormat);
                Drawing.Graphics graphics = Drawing.Graphics.FromImage(tempBitmap);
                // Drawing at -firstCol shifts the wanted columns to the left edge of the new
                // bitmap.
                graphics.DrawImage(source, -firstCol, 0);
                graphics.Dispose();
                // The ref parameter is replaced and the old bitmap disposed, so the caller must
                // not keep another reference to the original.
                source.Dispose();
                source = tempBitmap;
            }
        }

        /// <summary>
        /// Crops only trailing columns: it finds the right-most non-matte pixel over all rows and
        /// keeps everything up to it, plus a margin that scales with the bitmap height.
        /// </summary>
        private void TrimBitmapRight(ref Drawing.Bitmap source, Drawing.Color matte)
        {
            // Get image reference, extract pixels
            int rowBytes;
            int stride;
            var pixels = GetBitmapBytes(source, out rowBytes, out stride);

            int offset = 0; // Offset of the first pixel of the current row
            int lastCol = 0;

            // A transparent matte means any pixel with nonzero alpha counts as content; an opaque
            // or partial matte needs an exact match of all four channels to count as background.
            if (matte.A == 0)
            {
                for (int row = 0; row < source.Height; row++)
                {
                    int alphaOffset = offset + 3; // alpha byte of the current pixel
                    for (int col = 0; col < rowBytes; col += 4, alphaOffset += 4)
                    {
                        if (pixels[alphaOffset] != 0)
                        {
                            // Keep track of max so we can copy the pixels we want and toss the rest
                            if (col > lastCol)
                                lastCol = col;
                        }
                    }
                    offset = offset + stride;
                }
            }
            else
            {
                for (int y = 0; y < source.Height; y++)
                {
                    int offsetY = offset;
                    for (int x = 0; x < rowBytes; x += 4, offsetY += 4)
                    {
                        byte blue = pixels[offsetY];
                        byte green = pixels[offsetY + 1];
                        byte red = pixels[offsetY + 2];
                        byte alpha = pixels[offsetY + 3];

                        // Pixel is different than matte
                        if (red != matte.R || green != matte.G || blue != matte.B || alpha != matte.A)
                        {
                            if (x > lastCol)
                                lastCol = x;
                        }
                    }
                    offset = offset + stride;
                }
            }

            // Convert from bytes to pixels
            lastCol /= 4;
            // Converts to a pixel index, then adds Height/6 pixels; for example a last content
            // byte of 240 in an 18-pixel-tall bitmap gives 60 + 3 = 63 as the new width.
            lastCol += source.Height / 6;

            // No crop happens when the computed width is 0 or reaches the current width, so a
            // bitmap without content keeps its size.
            if (lastCol > 0 && lastCol < source.Width)
            {
                Drawing.Bitmap tempBitmap = new Drawing.Bitmap(lastCol, source.Height, source.PixelFormat);
                Drawing.Graphics graphics = Drawing.Graphics.FromImage(tempBitmap);
                // Drawing at (0,0) into the narrower bitmap clips away the columns on the right.
                graphics.DrawImage(source, 0, 0);
                graphics.Dispose();
                source.Dispose();
                source = tempBitmap;
            }
        }

        /// <summary>
        /// Copies the whole locked pixel buffer into a managed array so it can be scanned without
        /// holding the lock.
        /// </summary>
        static private byte[] GetBitmapBytes(Drawing.Bitmap source, out int rowBytes, out int stride)
        {
            Drawing.Rectangle sourceRect = new Drawing.Rectangle(0, 0, source.Width, source.Height);

            // Locking with Format32bppArgb asks GDI+ for 4 bytes per pixel whatever the source
            // format, which is what the 4-byte stepping in both trim methods relies on.
            var bmpData = source.LockBits(sourceRect, Drawing.Imaging.ImageLockMode.ReadOnly, Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Stride times height covers the padding at the end of each row as well as the pixels.
            int size = bmpData.Stride * bmpData.Height;
            byte[] pixels = new byte[size];
            IntPtr pixelBase = bmpData.Scan0;

            // rowBytes is the part of a row that holds real pixels; a 10-pixel row with a 40-byte
            // stride gives 40.
            rowBytes = System.Math.Min(bmpData.Stride, source.Width * 4);
            Marshal.Copy(pixelBase, pixels, 0, size);
            stride = bmpData.Stride;
            // Unlocked after the copy, so the returned array stays valid after the bitmap is
            // unlocked.
            source.UnlockBits(bmpData);
            return pixels;
        }

        internal void DrawTextureFromBitmap(int x, int y, Drawing.Bitmap bitmap, Drawing.ContentAlignment textAlign, bool useMipmaps, bool flipY)
        {
            // Nearest filtering keeps bitmap pixels sharp. Unlike DrawTextBitmap, this method does
            // not push or pop the shader or blend state that DrawTextureQuad changes.
            var image = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, useMipmaps, true, true);

            DrawTextureQuad(renderContext, image, x, y, textAlign, flipY, true, out _);

            image.Dispose();
        }

        /// <summary>
        /// Draws a texture on at specific location with specific alignment (origin point). For openGL coordinates start from left-down corner. 
        /// </summary>
        /// <param name="texture">The texture to be drawn.</param>
        /// <param name="x">Coordinate of the point of insertion.</param>
        /// <param name="y">Coordinate of the point of insertion.</param>
        /// <param name="align">The alignment of the texture.</param> 
        /// <param name="flipY">determines if the texture must be flipped vertically.</param> 
        protected void DrawTexture(devDept.Graphics.TextureBase texture, int x, int y, Drawing.ContentAlignment align, bool flipY = false)
        {
            // Always blends, and discards the covered rectangle.
            DrawTextureQuad(renderContext, texture, x, y, align, flipY, true, out _);
        }

        /// <summary>
        /// Draws texture.
        /// </summary>
        /// <param name="renderContext">OpengGL Context</param> 
        /// <param name="texture">Texture to be displayed</param> 
        /// <param name="x">X origin</param> 
        /// <param name="y">Y origin</param> 
        /// <param name="align">Origin position</param> 
        /// <param name="flipY">Flip Y</param> 
        /// <param name="alphaBlend">If true blend can be used</param> 
        /// <param name="rec">Covered screen rectangle</param>
        static internal void DrawTextureQuad(RenderContextBase renderContext, TextureBase texture, int x, int y, Drawing.ContentAlignment align, bool flipY, bool alphaBlend, out Drawing.Rectangle rec)
        {
            // When the bitmap is narrower than the texture, which can happen if the texture was
            // allocated larger than the image, only the bitmap area is drawn, so padding never
            // appears on screen.
            var bitmapSize = texture.BitmapSize;
            // Only the width is compared; when the bitmap is narrower, the bitmap's full size,
            // height included, is used.
            var drawSize = bitmapSize.Width < texture.Size.Width ? texture.BitmapSize : texture.Size;

            GetAlignedOrigin(renderContext, x, y, drawSize.Width, drawSize.Height, align, out var tX, out var tY);

            renderContext.SetShader(shaderType.Texture);
            if (alphaBlend)
                renderContext.SetState(blendStateType.BlendAlphaAndColorEnabled);

            // s and t are the fractions of the texture that the bitmap fills; a 100x20 bitmap in a
            // 128x32 texture gives s = 0.78125 and t = 0.625.
            float s = ((float)texture.BitmapSize.Width) / (float)texture.Size.Width;
            float t = ((float)texture.BitmapSize.Height) / (float)texture.Size.Height;

            float ty1 = 0;
            float ty2 = t;
            // Flipping swaps the vertical texture coordinates instead of changing the geometry.
            if (flipY)
            {
                ty1 = t;
                ty2 = 0;
            }

            // Texture coordinates run counter-clockwise from the bottom-left corner, matching the
            // rectangle placed at the aligned origin.
            renderContext.DrawQuadWithTextures(texture, new[]
            {
                0f, ty1,
                s, ty1,
                s, ty2,
                0f, ty2
            }, 255, new Drawing.RectangleF(tX, tY, drawSize.Width, drawSize.Height), 0, false);
            // The float origin is truncated to int for the reported rectangle.
            rec = new Drawing.Rectangle((int)tX, (int)tY, drawSize.Width, drawSize.Height);
        }

        /// <summary>
        /// Turns an anchor point and an alignment into the bottom-left corner of the quad, with y
        /// increasing upward; top alignments therefore subtract the full height.
        /// </summary>
        private static void GetAlignedOrigin(RenderContextBase renderContext, float x, float y, int width, int height, Drawing.ContentAlignment position, out float tX,
            out float tY)
        {
            tX = 0;
            tY = 0;

            switch (position)
            {
                case Drawing.ContentAlignment.BottomLeft:
                    // Left alignments keep x, center alignments subtract half the width, and right
                    // alignments subtract the full width.
                    tX = x;
                    tY = y;
                    break;
                case Drawing.ContentAlignment.BottomCenter:
                    tX = x - (width / 2);
                    tY = y;
                    break;
                case Drawing.ContentAlignment.BottomRight:
                    tX = x - width;
                    tY = y;
                    break;
                case Drawing.ContentAlignment.MiddleLeft:
                    tX = x;
                    tY = y - (height / 2);
                    break;
                case Drawing.ContentAlignment.MiddleCenter:
                    // Width and height are ints, so halves use integer division: a 101x21 image
                    // centered at (200,50) starts at (150,40).
                    tX = x - (width / 2);
                    tY = y - (height / 2);
                    break;
                case Drawing.ContentAlignment.MiddleRight:
                    tX = x - width;
                    tY = y - (height / 2);
                    break;
                case Drawing.ContentAlignment.TopLeft:
                    tX = x;
                    tY = y - (height);
                    break;
                case Drawing.ContentAlignment.TopCenter:
                    tX = x - (width / 2);
                    tY = y - (height);
                    break;
                case Drawing.ContentAlignment.TopRight:
                    tX = x - width;
                    tY = y - (height);
                    break;
            }
            if (!renderContext.IsDirect3D)
            {
                // Under OpenGL the raster position is also set to the aligned origin as a side
                // effect.
                OpenGL.gl.RasterPos2f(tX, tY);
            }
        }

        /// <summary>
        /// Draws a string with a thick outline using a specific Font. The "text" parameter supports the same formatting as System.Drawing.Graphics.DrawString.
        /// </summary>
        /// <param name="x">Coordinate of the point of insertion.</param>
        /// <param name="y">Coordinate of the point of insertion.</param>
        /// <param name="text">The string to be drawn.</param>
        /// <param name="textFont">The System.Drawing.Image that defines the visual attributes of the text.</param>
        /// <param name="textColor">The System.Drawing.Color that defines the color of the text.</param> 
        /// <param name="outlineColor">The System.Drawing.Color that defines the color of the outline.</param>
        /// <param name="outlineThickness">The thickness of the outline (in pixel).</param>
        /// <param name="textAlign">The System.Drawing.ContentAlignment enumeration that defines the alignment of the text.</param>
        public void DrawTextOutlined(int x, int y, string text, Drawing.Font textFont, Drawing.Color textColor, Drawing.Color outlineColor, float outlineThickness, Drawing.ContentAlignment textAlign)
        {
            Drawing.Rectangle rec;
            // The covered rectangle is computed but not returned to public callers.
            DrawTextOutlinedToRectangle(x, y, text, textFont, textColor, outlineColor, outlineThickness, textAlign, out rec);
        }

        internal void DrawTextOutlinedToRectangle(int x, int y, string text, Drawing.Font textFont, Drawing.Color textColor, Drawing.Color outlineColor, float outlineThickness, Drawing.ContentAlignment textAlign, out Drawing.Rectangle rec)
        {
            // The bitmap is vertically flipped, like plain text, before it is uploaded.
            Drawing.Bitmap bitmap = GetTextOutlinedImage(text, textFont, textColor, outlineColor, Drawing.RotateFlipType.Rotate180FlipX, outlineThickness);
            DrawTextBitmap(bitmap, x, y, textAlign, out rec);
            bitmap.Dispose();
        }
        protected internal void DrawImage(int x, int y, Drawing.Bitmap image)
        {
            // The blend state is pushed before being changed so that PopBlendState restores the
            // caller's state.
            renderContext.PushBlendState();
            renderContext.SetState(blendStateType.BlendAlphaAndColorEnabled);
            var texture = renderContext.CreateTexture2D(image, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, true, true, true);
            // Drawn with its bottom-left corner at (x,y) and flipped vertically.
            DrawTexture(texture, x, y, Drawing.ContentAlignment.BottomLeft, true);
            renderContext.PopBlendState();
            // The texture is created and disposed for each call.
            texture.Dispose();
        }
        /// <summary>
        /// Renders text into a new 32-bit ARGB bitmap that is sized to the measured string; the
        /// caller owns and must dispose the result.
        /// </summary>
        static internal Drawing.Bitmap RenderTextBitmap(string text, Drawing.Font font, Drawing.Color color, Drawing.Color fillColor, IntPtr windowHandle, Drawing.RotateFlipType rotateFlip, bool antialias, bool alphaOutline, Drawing.Color outlineColor)
        {
            // The Graphics from the window handle is used only to measure the string; the using
            // declaration disposes it when the method returns.
            using var measureBitmap = Drawing.Graphics.FromHwnd(windowHandle);
            {
                var size = measureBitmap.MeasureString(text, font);

                // An empty measurement, as with an empty string, becomes 1x1 so that creating the
                // bitmap cannot fail on a zero size.
                if (size.IsEmpty)
                    size = new Drawing.SizeF(1, 1);

                // Ceiling rounds a fractional measurement up, so a width of 52.3 gives a 53-pixel
                // bitmap.
                var bitmap = new Drawing.Bitmap((int)System.Math.Ceiling(size.Width),
                                          (int)System.Math.Ceiling(size.Height),
                                          Drawing.Imaging.PixelFormat.Format32bppArgb);

                using var graphics = Drawing.Graphics.FromImage(bitmap);
                using var brush = new Drawing.SolidBrush(color);
                /* scorro il bitmap per settare il canale alpha */
                if (fillColor.A > 0 && fillColor.A < 255)
                {
                    Drawing.Rectangle rec = new Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);

                    // For a partly transparent fill, the ARGB value is written into every pixel
                    // directly instead of being drawn through GDI+.
                    var bmpData = bitmap.LockBits(rec, Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                    var ptr = bmpData.Scan0;

                    // One int per pixel: with 4 bytes per pixel, Width * Height ints cover the
                    // whole image.
                    var numByte = bitmap.Width * bitmap.Height;

                    var rgbValues = new int[numByte];

                    Marshal.Copy(ptr, rgbValues, 0, numByte);

                    var col = fillColor.ToArgb();

                    for (var counter = 0; counter < rgbValues.Length; counter++)
                    {
                        rgbValues[counter] = col;
                    }
                    Marshal.Copy(rgbValues, 0, ptr, numByte);

                    bitmap.UnlockBits(bmpData);
                }
                else
                    graphics.Clear(fillColor);
                // For better rendering
                if (antialias)
                {
                    // Antialiased text uses high-quality smoothing and grid-fitted antialiasing;
                    // otherwise the system default hint is used for speed.
                    graphics.SmoothingMode = Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.InterpolationMode = Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    graphics.TextRenderingHint = Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                }
                else
                {
                    graphics.SmoothingMode = Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    graphics.InterpolationMode = Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    graphics.TextRenderingHint = Drawing.Text.TextRenderingHint.SystemDefault;
                }

                // The outline path draws with a fixed thickness of 1 in outlineColor; otherwise
                // the text is drawn once in color.
                if (alphaOutline)
                    DrawTextOutline(text, font, color, outlineColor, 1, graphics, 0, 0);
                else
                    graphics.DrawString(text, font, brush, 0, 0);

                // The flip is applied last, after all drawing, so drawing coordinates stay
                // top-down.
                bitmap.RotateFlip(rotateFlip);
                return bitmap;
            }
        }

        /// <summary>
        /// Gets text bitmap with an outline.
        /// </summary>
        /// <param name="text">Text</param> 
        /// <param name="font">Font</param> 
        /// <param name="color">Color setting</param> 
        /// <param name="outlineColor">Outline color</param> 
        /// <param name="rotateFlip">Rotate and flip setting</param> 
        /// <param name="thickness">Outline thickness</param>
        static protected internal Drawing.Bitmap GetTextOutlinedImage(string text, Drawing.Font font, Drawing.Color color, Drawing.Color outlineColor, Drawing.RotateFlipType rotateFlip, float thickness)
        {
            Drawing.Bitmap bitmap = null;

            // Graphics.FromHwnd with a zero handle measures against the screen, so this static
            // method needs no control.
            using (var measureBitmap = Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                var size = measureBitmap.MeasureString(text, font);

                if (size.IsEmpty)
                    size = new Drawing.SizeF(1, 1);

                // Width and height are grown by one thickness to make room for the offset outline
                // copies.
                bitmap = new Drawing.Bitmap((int)System.Math.Ceiling(size.Width + thickness),
                                          (int)System.Math.Ceiling(size.Height + thickness));

                using (var graphics = Drawing.Graphics.FromImage(bitmap))
                {
                    // For better rendering
                    graphics.SmoothingMode = Drawing.Drawing2D.SmoothingMode.HighQuality;
                    graphics.InterpolationMode = Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    graphics.TextRenderingHint = Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                    DrawTextOutline(text, font, color, outlineColor, thickness, graphics, 0, 0);
                }
            }

            // The bitmap is created inside the using blocks but returned after they close; only
            // the Graphics objects are disposed.
            bitmap.RotateFlip(rotateFlip);
            return bitmap;
        }

        /// <summary>
        /// Draws a string with a threshold effect around it.
        /// </summary>
        /// <param name="text">Text</param> 
        /// <param name="font">Font</param> 
        /// <param name="color">Color setting</param> 
        /// <param name="outlineColor">Outline color</param> 
        /// <param name="thickness">Thickness for the threshold effect</param> 
        /// <param name="graphics">Gdi+ graphics object, on which the string is drawn</param> 
        /// <param name="x">Horizontal position of graphics point</param> 
        /// <param name="y">Vertical position of graphics point</param> 
        static internal void DrawTextOutline(string text, System.Drawing.Font font, System.Drawing.Color color,
                                      System.Drawing.Color outlineColor, float thickness, System.Drawing.Graphics graphics, float x, float y)
        {
            // Draws the text nine times in outlineColor at offsets of 0, thickness and 2 *
            // thickness on each axis, then once in color at (thickness, thickness). With thickness
            // 2 the outline copies sit at 0, 2 and 4, and the fill sits at (2,2).
            using (var blackBrush = new System.Drawing.SolidBrush(outlineColor))
            {
                using (var foreColor = new System.Drawing.SolidBrush(color))
                {
                    for (var brushX = 0; brushX < 3; brushX++)
                    {
                        for (var brushY = 0; brushY < 3; brushY++)
                        {
                            graphics.DrawString(text, font, blackBrush, x + (brushX * thickness), y + (brushY * thickness));
                        }
                    }
                    // Drawn last so the foreground covers the middle of the outline copies.
                    graphics.DrawString(text, font, foreColor, x + thickness, y + thickness);
                }
            }
        }

        static internal void AddCharDef(char c, RenderContextBase renderContext, string fontFamilyName, System.Drawing.FontStyle style, FontData charDefBuffer)
        {
            // Each character is registered as a one-character string under the given family and
            // style.
            charDefBuffer.AddDef(c.ToString(), renderContext, fontFamilyName, style);
        }

        static internal void AddCharDefWithStyle(char c, RenderContextBase renderContext, string fontFamilyName, FontData charDefBuffer, TextStyle ts)
        {
            // Same as AddCharDef, but passes the whole text style instead of only its font style.
            charDefBuffer.AddDef(c.ToString(), renderContext, fontFamilyName, ts);
        }

        internal void UpdateFontScale(System.Drawing.Font font, double scale)
        {
        }

        /// <summary>
        /// Makes sure the font cache holds definitions for every character of text, keyed by the
        /// resolved font family. It returns false for null or empty text and otherwise reports
        /// whether the text holds double-byte characters.
        /// </summary>
        static internal bool ProcessTextEntity(string text, RenderContextBase renderContext, string fontFamilyName, Dictionary<string, FontData> fontTexturesPool, TextStyleKeyedCollection textStyles)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            bool hasDoubleByteChars = devDept.Eyeshot.Entities.Text.HasDoubleByteChars(text);

            // The fontFamilyName argument is used as a key into textStyles; the real family name
            // comes from the style that is found.
            var ts = textStyles[fontFamilyName];
            var useTs = ts.HasChanged();

            // A style without a family is given the system default font family, which changes the
            // shared style object itself.
            if (string.IsNullOrEmpty(ts.FontFamilyName))
                ts.FontFamilyName = System.Drawing.SystemFonts.DefaultFont.FontFamily.Name;

            fontFamilyName = ts.FontFamilyName;
            // One FontData per family is created on first use and reused afterwards.
            if (!fontTexturesPool.ContainsKey(fontFamilyName))
                fontTexturesPool.Add(fontFamilyName, new FontData());

            var charDefs = fontTexturesPool[fontFamilyName];

            // Double-byte text is registered as a whole string in one call; other text is
            // registered character by character.
            if (hasDoubleByteChars)
                charDefs.AddDef(text, renderContext, fontFamilyName, ts.Style);
            else if (useTs)
            {
                // When the style HasChanged, the full TextStyle is passed; otherwise only its
                // FontStyle is.
                for (int i = 0; i < text.Length; i++)
                    AddCharDefWithStyle(text[i], renderContext, fontFamilyName, charDefs, ts);
            }
            else
            {
                for (int i = 0; i < text.Length; i++)
                    AddCharDef(text[i], renderContext, fontFamilyName, ts.Style, charDefs);
            }

            return hasDoubleByteChars;
        }

        /// <summary>
        /// Frees all the workstation buffers saving memory.
        /// </summary>
        private void DisposeCharDefs()
        {
            // Every FontData is disposed before the dictionary is cleared, so no instance survives
            // in the cache.
            foreach (FontData fd in FontDataCache.Values)
            {
                fd.Dispose();
            }
            FontDataCache.Clear();
        }

        /// <summary>
        /// Clears all the allocated FontDictionaryTexture for speeding up textures retainment.
        /// </summary>
        protected internal void ClearCharDefs()
        {
            // Without a valid context nothing is disposed or rebuilt, and the cache keeps its old
            // entries.
            if (!HasValidContext())
                return;

            devDept.Diagnostic.Logger.Instance.Trace(InstanceId, "ClearCharDefs: Starting char definitions refresh.");

            // Clear FontDictionaryTexture
            DisposeCharDefs();

            // Add char definition for default font
            var fontFamilyName = TextStyles["Default"].FontFamilyName;
            // After the clear, the cache holds exactly one entry, for the Default style's family.
            FontDataCache.Add(fontFamilyName, new FontData());

            var style = TextStyles["Default"].Style;
            devDept.Diagnostic.Logger.Instance.Info(InstanceId, $"ClearCharDefs: fontFamilyName:{fontFamilyName}, style:{style}, renderContext.IsValid:{renderContext.IsValid()}, hasDeviceContext:{renderContext.HasDeviceContext()}, deviceContext:{renderContext.DeviceContext()}.");

            // Seeds the new cache with one definition in the Default style.
            AddCharDef('Q', renderContext, fontFamilyName, style, FontDataCache[fontFamilyName]);

            devDept.Diagnostic.Logger.Instance.Trace(InstanceId, $"ClearCharDefs: Completed char definitions refresh.");
        }


        /// <summary>
        /// Number of allocated FontDictionaries.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int AllocatedCharDefs
        {
            // Counts font families, not single characters.
            get { return FontDataCache.Count; }
        }
        #endregion

        #region DrawScene

        /// <summary>
        /// Trigger drawing.
        /// </summary>
        internal void RefreshView2()
        {
            // Marks every viewport stale and then repaints all of them at once.
            Invalidate();
            RedrawAll();
        }

        public new void Invalidate()
        {
            // With CycleViewports set, the next RedrawView also redraws every other viewport;
            // LastIndex -1 means no single viewport is current.
            CycleViewports = true;
            LastIndex = -1;
            base.Invalidate();
        }

        internal void RedrawCurrentView()
        {
            RedrawView(GetActiveViewportIndex());
        }

        internal void RedrawView(int viewportIndex)
        {
            // The other viewports are drawn and captured only once after an Invalidate; later
            // calls skip this step until the next Invalidate.
            if (CycleViewports)
                InvalidateOtherViews(viewportIndex);

            LastIndex = viewportIndex;

            CycleViewports = false;

            // Schedules a paint of the control rather than drawing right away.
            base.Invalidate();
        }

        private void InvalidateOtherViews(int viewportIndex)
        {
            // With no viewports or no context there is nothing to draw, and CycleViewports stays
            // set.
            if (viewports.Count == 0 || renderContext == null)
                return;

            // The context is made current before any drawing, since the draw calls below act on
            // it.
            renderContext.MakeCurrent();

            if (!IsErrorInPaint())
            {
                for (int i = 0; i < GetViewports().Count; i++)
                {
                    if (i != viewportIndex)
                    {
                        // The depth range is recomputed before drawing each viewport that is not
                        // the target.
                        GetViewports()[i].Camera.InvalidateZRange(true);
                        DrawSceneInternal(GetViewports()[i], 1, GetDefaultLineWeightScale(), new System.Drawing.RectangleF(), false, false, false, true, false, null);
                    }
                }
            }

            // The surface is saved after drawing the other viewports so that CopyBackBuffer can
            // restore them when only one viewport is repainted.
            ReadBackBuffer(true);
            CycleViewports = false;
        }

        internal void RedrawAll()
        {
            if (viewports.Count == 0 || renderContext == null)
                return;

            renderContext.MakeCurrent();

            renderContext.BeginDraw();
            // The whole surface is cleared to white before every viewport is painted; -1 means all
            // viewports.
            renderContext.ClearColor(Drawing.Color.White);

            PaintViewports(-1);
            CycleViewports = false;
        }

        internal void RedrawViewport(int viewportIndex)
        {
            renderContext.BeginDraw();
            // With more than one viewport, the saved surface is painted first so that the
            // untouched viewports stay visible around the one being redrawn.
            if (viewportIndex != -1 && GetViewports().Count > 1)
                CopyBackBuffer();

            CycleViewports = false;

            PaintViewports(viewportIndex);

            // Set after the paint so that no single viewport is reported as the last drawn.
            LastIndex = -1; // everything was repainted
        }

        internal static bool IsSizeValid(Drawing.Size viewportSize)
        {
            // Both sides must be at least 2 pixels: 1x300 and 300x1 are both rejected.
            if (viewportSize.Width < 2 || viewportSize.Height < 2)
                return false;

            return true;
        }

        private void PaintViewports(int viewportIndex)
        {
            // Checked on the control's Size, not on each viewport's size.
            if (!IsSizeValid(Size))
                return;

            // Index -1 refreshes the depth range of every viewport; otherwise only the given one,
            // and a null entry ends the paint.
            if (viewportIndex == -1)
            {
                for (int i = 0; i < GetViewports().Count; i++)
                    GetViewports()[i].Camera.InvalidateZRange(true);
            }
            else
            {
                Viewport v = GetViewports()[viewportIndex];
                if (v == null)
                    return;

                v.Camera.InvalidateZRange(true);
            }

            // draw the standard scene
            if (!IsErrorInPaint())
            {
                // A null viewport asks DrawSceneInternal to draw all viewports.
                DrawSceneInternal(viewportIndex == -1 ? null : GetViewports()[viewportIndex], 1, GetDefaultLineWeightScale(), new System.Drawing.RectangleF(),
                           false, false, false, true, false, null);
            }

            // Saves the freshly drawn surface before the depth pass below changes the render
            // state.
            ReadBackBuffer(true);

            // draw to highlight selected entities
            if (renderContext.NeedsToCaptureDepth())
            {
                renderContext.BeginDrawForDepth();
                Viewport v = GetViewports()[GetActiveViewportIndex()];
                // The depth pass runs only on the active viewport; useProjectionMatrixForSelected
                // is off during this pass and set back to true after it.
                v.Camera.useProjectionMatrixForSelected = false;
                DrawSceneInternal(v, 1, GetDefaultLineWeightScale(),
                           new System.Drawing.RectangleF(), false, false, false, true, true, null);
                v.Camera.useProjectionMatrixForSelected = true;
                renderContext.EndDrawForDepth();
            }
        }

        private void ReadBackBuffer(bool isReadSurfaceToBeDrawnFirst)
        {
            // A zero-size control or active viewport has no surface to read, so nothing is
            // captured.
            if (GetControlWidth() <= 0 || GetControlHeight() <= 0)
                return;

            var viewportSize = GetViewports()[GetActiveViewportIndex()].Size;
            if (viewportSize.Width <= 0 || viewportSize.Height <= 0)
                return;

            // The anti-aliasing flag is passed so the read matches how the surface was drawn.
            renderContext.ReadSurface(Size, isReadSurfaceToBeDrawnFirst, controlData.IsAntiAliasingEnabled());
        }

        internal void PaintEntitiesOnViewport(Viewport viewport, IList<Entity> selEnts)
        {
            if (renderContext == null)
                return;

            renderContext.MakeCurrent();

            // Locking BlendColorEnabled keeps DrawSceneInternal from changing the blend state
            // while it draws the given entities.
            renderContext.SetState(blendStateType.BlendColorEnabled);
            renderContext.LockBlendState(true);
            DrawSceneInternal(viewport, 1, GetDefaultLineWeightScale(), System.Drawing.RectangleF.Empty, false, false, false, false, true, selEnts);
            renderContext.LockBlendState(false);
            // After unlocking, the state is set to BlendEnabled rather than to whatever it was
            // before the call.
            renderContext.SetState(blendStateType.BlendEnabled);
        }

        internal void CopyBackBuffer()
        {
            // Also skipped after a paint error, when the saved surface may not be valid.
            if (GetControlWidth() <= 0 || GetControlHeight() <= 0 || IsErrorInPaint())
                return;

            renderContext.SetState(blendStateType.BlendEnabled);
            // Paints the surface saved by ReadBackBuffer, with blending enabled and the same
            // anti-aliasing flag.
            renderContext.PaintBackBuffer(Size, GetActiveCamera(), controlData.IsAntiAliasingEnabled());
        }

        #endregion
    }
}
