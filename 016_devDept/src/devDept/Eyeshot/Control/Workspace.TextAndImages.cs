/*
 * Turns strings and bitmaps into textures drawn as screen-aligned 2D quads on ActiveRenderContext,
 * and renders the scene off-screen to build a Preset Manager thumbnail. For plain text, DrawText
 * goes to DrawTextAt, then GetTextImage, which rasterizes with GDI+ through RenderTextImage and
 * may crop the right edge with TrimBitmapRight. DrawBitmapTexture then uploads the bitmap and
 * hands it to DrawTextureAligned, which uses AlignRasterPosition to turn an anchor point and a
 * ContentAlignment into the quad's lower-left corner. Outlined text follows the same path, but
 * GetTextOutlinedImage builds the image. Every intermediate bitmap and texture is created per call
 * and disposed once drawn. DrawBitmapTexture pushes and pops the shader and blend state around the
 * draw, while DrawBitmapAt and DrawTexture leave the changed state in place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using System.Runtime.CompilerServices;
using devDept.Eyeshot.Control;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region Methods

        #region Public methods

        /// <summary>
        /// Enables writes to all four colour channels on the active render context, then has the
        /// camera recompute its matrices.
        /// </summary>
        private void UpdateCameraMatrices(Camera camera)
        {
            ActiveRenderContext.SetColorMask(colorMaskFlags.Red | colorMaskFlags.Green | colorMaskFlags.Blue | colorMaskFlags.Alpha);

            camera.UpdateMatrices();
        }

        /// <summary>
        /// Gets a unique name based on the given one.
        /// </summary>
        /// <param name="requestedName"></param>
        /// <returns></returns>
        internal string MakeUniqueMaterialName(string requestedName)
        {
            // Returns the requested name unchanged when no material uses it. Otherwise it appends
            // a counter straight onto the name, with no separator, starting at 0. For example, if
            // "Steel", "Steel0" and "Steel1" all exist, the loop stops at i = 2 and returns
            // "Steel2".
            if (!Materials.TryGetValue(requestedName, out Material material))
                return requestedName;

            int i = 0;
            while (Materials.TryGetValue(requestedName + i.ToString(), out material))
            {
                i += 1;
            }

            return requestedName + i.ToString();
        }

        /// <summary>
        /// Gets/sets the manipulator used to graphically position the selected entities.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [Category("Workspace")]
        [Description("Gets or sets the manipulator used to graphically position the selected entities.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal ObjectManipulator Manipulator
        {
            // Backed by objectManipulator2. The setter dereferences value, so it must not be null.
            get { return objectManipulator2; }
            set
            {
                // The render context is made current before the old manipulator is disposed and
                // before the UI elements are recompiled, so both steps run with this workspace's
                // context active.
                if (ActiveRenderContext != null)
                    ActiveRenderContext.MakeCurrent();

                objectManipulator2?.Dispose();

                objectManipulator2 = value;
                // Links the new manipulator back to this workspace before its layer name is
                // checked against it.
                objectManipulator2.evn = this;
                objectManipulator2.CheckAndFixDefaultLayerName(this);

                // Compiling the UI elements needs a render context, so without one only the
                // refresh runs.
                if (ActiveRenderContext != null)
                    CompileUserInterfaceElements();

                RefreshWorkspace();
            }
        }

        /// <summary>
        /// Gets the Preset Manager thumbnail.
        /// </summary>
        /// <param name="thumbnailSize"></param>
        /// <returns></returns>
        public Bitmap GetPresetManagerThumbnail(int thumbnailSize)
        {
            // Takes the control size in unscaled units (the current size divided by the scaling
            // level) and fits its longer side to 512. At scaling 1, a 1600x900 control gives
            // 512x288.
            Size size1 = FitSize(new Size((int)(Size.Width / GetScalingLevel().Width), (int)(Size.Height / GetScalingLevel().Height)), 512);

            // Keeps the real width and height so the control can be put back after the off-screen
            // capture.
            var oBak = base.Width;
            var oBakLU = base.Height;
            Size = new Size(size1.Width, size1.Height);

            // The size is read back after assignment, and that value, not the requested one, sizes
            // the capture bitmap.
            size1 = Size;
            IsCapturingThumbnail = true;

            // In design mode no viewport is passed. Bpp 4 matches the 32bpp ARGB layout of the
            // bitmap locked below.
            var dsp = new DrawSceneParams
            {
                Viewport = IsDesignMode() ? null : ActiveViewport(),
                DrawScale = 1,
                LineWeightFactor = 1,
                DrawOverlay = true,
                IsDesignMode = true,
                SwapBuffer = false,
                CaptureSurface = true,
                DrawAllUIElements = true,
                Thumbnail = true,
                Entities = Entities,
                Blocks = Blocks,
                RenderContext = ActiveRenderContext,
                Bpp = 4
            };

            var ret = new Bitmap(size1.Width, size1.Height);
            // The bitmap stays locked while DrawSceneToBitmap writes the rendered pixels straight
            // into its memory through RenderScene.
            BitmapData bitmapData = ret.LockBits(new Rectangle(0, 0, size1.Width, size1.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            DrawSceneToBitmap(dsp, 0, 0, size1.Width, size1.Height, bitmapData, null, true, new RenderContextBase.drawSceneFuncDelegate(RenderScene));
            ret.UnlockBits(bitmapData);
            // Rotate180FlipX is the same as a vertical flip. It turns the bottom-up rows of the
            // capture into a top-down image.
            ret.RotateFlip(RotateFlipType.Rotate180FlipX);

            // Restores the original size, and OnResize then lets the control readjust to it.
            base.Width = oBak;
            base.Height = oBakLU;

            OnResize(EventArgs.Empty);

            // Requests above 256 are clamped to 256.
            if (thumbnailSize > 256)
                thumbnailSize = 256;

            // The final size is fitted from the restored control size, not the capture size. A
            // 1600x900 control with thumbnailSize 256 gives 256x144.
            var resized = new Bitmap(ret, FitSize(Size, thumbnailSize));

            ret.Dispose();

            IsCapturingThumbnail = false;

            return resized;
        }


        /// <summary>
        /// Scales a size so its longer side equals maxSize and keeps the aspect ratio. Smaller
        /// sizes are enlarged as well. When width and height are equal, the else branch makes the
        /// result maxSize square.
        /// </summary>
        internal static Size FitSize(Size size, int maxSize)
        {
            int width = size.Width;
            int height = size.Height;
            double ratio = (double)width / (double)height;

            // Landscape: 1600x900 with maxSize 512 gives ratio 1.777..., width 512 and height
            // (int)(512 / 1.777...) = 288.
            if (width > height)
            {
                width = maxSize;
                height = (int)(width / ratio);
            }
            else
            {
                // Portrait: 300x600 with maxSize 256 gives ratio 0.5, height 256 and width 128.
                // Results are truncated toward zero.
                height = maxSize;
                width = (int)(height * ratio);
            }

            return new Size(width, height);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns the stack of enclosing block references that the draw parameters carry.
        /// </summary>
        private Stack<BlockReference> GetFullParents(DrawParams drawParams)
        {
            return drawParams.FullParents;
        }
        #endregion

        #endregion

        #region Methods

        #region Rendering

        #region Text

        #region DrawText
        /// <summary>
        /// Draws an image containing text.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <param name="textFont"></param>
        /// <param name="textColor"></param>
        /// <param name="textAlign"></param>
        /// <returns></returns>
        protected internal System.Drawing.Size DrawText(int x, int y, string text, Font textFont, Color textColor, ContentAlignment textAlign)
        {
            // Draws with no background (Color.Empty) and flips the image vertically so GDI+'s
            // top-down rows appear upright in the render context.
            return DrawText(x, y, text, textFont, textColor, Color.Empty, textAlign, RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Draws an image containing text.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <param name="textFont"></param>
        /// <param name="textColor"></param>
        /// <param name="fillColor">Use Color.Empty to not draw any background.</param>
        /// <param name="textAlign"></param>
        /// <returns></returns>
        protected internal System.Drawing.Size DrawText(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign)
        {
            // Same as the overload above, but with a background fill colour.
            return DrawText(x, y, text, textFont, textColor, fillColor, textAlign, RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Draws an image containing text. Returns the size of the drawn text.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <param name="textFont"></param>
        /// <param name="textColor"></param>
        /// <param name="fillColor">Use Color.Empty to not draw any background.</param>
        /// <param name="textAlign"></param>
        /// <param name="rotateFlip"></param>
        /// <returns></returns>
        protected internal System.Drawing.Size DrawText(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip)
        {
            // The returned size is that of the quad actually drawn, so it reflects any right-edge
            // trimming done in GetTextImage.
            DrawTextAt(x, y, text, textFont, textColor, fillColor, textAlign, rotateFlip, out var rect);
            return rect.Size;
        }

        internal void DrawTextAt(int x, int y, string text, Font textFont, Color textColor, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, out Rectangle bounds)
        {
            // The bitmap is only needed for the texture upload and is disposed as soon as it has
            // been drawn.
            var bmp = GetTextImage(text, textFont, textColor, fillColor, textAlign, rotateFlip, true);
            DrawBitmapTexture(bmp, x, y, textAlign, out bounds);
            bmp.Dispose();
        }

        private void DrawBitmapTexture(Bitmap bitmap, int x, int y, ContentAlignment align, out Rectangle bounds)
        {
            // Point filtering maps texels to pixels without blending, which keeps glyph edges
            // sharp. The texture exists only for this one draw.
            var tex = ActiveRenderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Point, textureFilteringFunctionType.Point, false, true, true, true);
            // DrawTextureAligned replaces the shader with TransparencyMap and sets SourceAlpha
            // blending. Pushing here and popping after the draw gives the caller back its previous
            // shader and blend state.
            ActiveRenderContext.PushShader();
            ActiveRenderContext.PushBlendState();
            DrawTextureAligned(ActiveRenderContext, tex, x, y, align, false, true, out bounds);
            ActiveRenderContext.PopBlendState();
            ActiveRenderContext.PopShader();
            tex.Dispose();
        }


        /// <summary>
        /// Gets an image containing text. 
        /// </summary>
        /// <param name="text">The string to draw.</param>
        /// <param name="font">A <see cref="System.Drawing.Font"/> object that represents the font to be drawn.</param>
        /// <param name="color">A <see cref="System.Drawing.Color"/> object containing the color of the text.</param>
        /// <param name="fillColor">A <see cref="System.Drawing.Color"/> object containing the color of the background.</param>
        /// <param name="textAlign">A <see cref="System.Drawing.ContentAlignment"/> value that represents the alignment of text.</param>
        /// <param name="rotateFlip">A <see cref="System.Drawing.RotateFlipType"/> value that represents the rotation to be applied to the resulting image.</param>
        /// <param name="antialias"></param>
        /// <returns></returns>
        protected Bitmap GetTextImage(string text, Font font, Color color, Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, bool antialias = true)
        {
            // Text whose ARGB value equals the fill colour would be invisible against it, and
            // trimming compares pixels with the fill colour, so this case throws. Because
            // Color.Empty has ARGB 0, the fill-less overloads also throw for a text colour with
            // ARGB 0.
            if (color.ToArgb() == fillColor.ToArgb())
                throw (new EyeshotException(ResourceStrings.GetString(-583120)));

            // Rasterizes plain, not outlined, text with no outline thickness. The control handle
            // supplies the Graphics used to measure the string.
            Bitmap ret = RenderTextImage(text, font, color, fillColor, ControlHandle, rotateFlip, antialias, false, default(Color), 0);

            // Alignment places the quad by its full width, so blank columns on the right would
            // shift centred and right-aligned text to the left. With a visible background they
            // would widen the box. Left-aligned text on a transparent background is left as is.
            if (fillColor.A > 0 || (textAlign != ContentAlignment.BottomLeft && textAlign != ContentAlignment.MiddleLeft && textAlign != ContentAlignment.TopLeft))
                TrimBitmapRight(ref ret, fillColor);

            return ret;
        }

        /// <summary>
        /// Crops a bitmap to its content columns, keeping one extra column on each side. With a
        /// transparent fill, content means non-zero alpha; otherwise it means any pixel that
        /// differs from fillColor.
        /// </summary>
        private static void TrimBitmap(ref Bitmap bitmap, Color fillColor)
        {
            byte[] pixels = GetPixelBytes(bitmap, out int rowBytes, out int stride);


            int rowStart = 0;
            int max = 0;
            // min starts at the row's byte width so that the first content column found is always
            // smaller than it.
            int min = rowBytes;


            if (fillColor.A == 0)
            {
                for (int row = 0; row < bitmap.Height; ++row)
                {
                    // Pixels are stored as B, G, R, A bytes, so the alpha of each pixel is at
                    // offset 3.
                    int alphaIndex = rowStart + 3;

                    for (int col = 0; col < rowBytes; col += 4)
                    {
                        if (pixels[alphaIndex] != 0)
                        {
                            if (col > max) max = col;
                            if (col < min) min = col;
                        }
                        alphaIndex += 4;
                    }

                    // Rows advance by stride, while columns are scanned only up to rowBytes, so
                    // padding bytes at the end of a row are never read as pixels.
                    rowStart += stride;
                }
            }
            else
            {
                for (int row = 0; row < bitmap.Height; ++row)
                {
                    int pixelIndex = rowStart;
                    for (int j = 0; j < rowBytes; j += 4)
                    {
                        byte b1 = pixels[pixelIndex + 0];
                        byte b2 = pixels[pixelIndex + 1];
                        byte b3 = pixels[pixelIndex + 2];
                        byte b4 = pixels[pixelIndex + 3];

                        // b1, b2 and b3 hold blue, green and red in memory order, so b3 is
                        // compared with R and b1 with B.
                        if (b3 != fillColor.R || b2 != fillColor.G || b1 != fillColor.B || b4 != fillColor.A)
                        {
                            if (j > max) max = j;
                            if (j < min) min = j;

                        }
                        pixelIndex += 4;
                    }
                    rowStart += stride;
                }
            }

            // Turns byte offsets into pixel columns and widens by one column on each side. Content
            // in columns 10 to 19 gives min 9 and max 20, a new bitmap 11 pixels wide, drawn at x
            // = -9, so it holds source columns 9 through 19.
            int bytesPerPixel = 4;
            min = min / bytesPerPixel;
            max = max / bytesPerPixel;
            min = min - 1;
            max = max + 1;

            // A crop is made only when at least one widened bound lies strictly inside the bitmap.
            // The source is disposed and the reference replaced, so callers must use the bitmap
            // returned through ref.
            if ((max > 0 && max < bitmap.Width) || (min > 0 && min < bitmap.Width))
            {
                Bitmap bitmap2 = new Bitmap(max - min, bitmap.Height, bitmap.PixelFormat);
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap2);
                graphics.DrawImage(bitmap, -min, 0);
                graphics.Dispose();
                bitmap.Dispose();
                bitmap = bitmap2;
            }
        }

        /// <summary>
        /// Crops only the right side. It finds the rightmost content column over all rows, then
        /// keeps padding equal to one sixth of the height after it. The left edge and the height
        /// never change.
        /// </summary>
        private void TrimBitmapRight(ref Bitmap bitmap, Color fillColor)
        {
            int max = 0; //Pixel Max of interest x>=
            int rowStart = 0; 

            byte[] pixels = GetPixelBytes(bitmap, out int rowBytes, out int stride);

            if (fillColor.A == 0)
            {
                for (int j = 0; j < bitmap.Height; ++j)
                {
                    int alphaIndex = rowStart + 3;
                    for (int col = 0; col < rowBytes; col += 4)
                    {
                        if (pixels[alphaIndex] != 0)
                        {
                            // Tracks the byte offset of the rightmost non-transparent pixel over
                            // all rows.
                            if (col > max) max = col; //max so far                                                    
                        }
                        alphaIndex += 4;
                    }
                    rowStart += stride;
                }
            }
            else
            {
                for (int j = 0; j < bitmap.Height; ++j)
                {
                    int pixelIndex = rowStart;
                    for (int k = 0; k < rowBytes; k += 4)
                    {
                        byte b1 = pixels[pixelIndex + 0];
                        byte b2 = pixels[pixelIndex + 1];
                        byte b3 = pixels[pixelIndex + 2];
                        byte b4 = pixels[pixelIndex + 3];

                        // Same B, G, R, A byte order as in TrimBitmap. Any pixel that differs from
                        // the fill colour counts as content.
                        if (b3 != fillColor.R || b2 != fillColor.G || b1 != fillColor.B || b4 != fillColor.A)
                        {
                            if (k > max) max = k;
                        }                        
                        pixelIndex += 4;
                    }
                    rowStart += stride;
                }
            }
            var bytesPerPixel = 4;
            max = max / bytesPerPixel;
            // Example: height 18 and rightmost content at byte 200 give column 50, plus 18 / 6 =
            // 3, so width 53. That keeps columns 0 to 52. With no content at all, max is just the
            // padding.
            max = max + bitmap.Height / 6;
            
            // The bitmap is cropped only when the new width is positive and narrower than the
            // current one. The old bitmap is disposed and the ref parameter points to the copy.
            if (max > 0 && max < bitmap.Width)
            {
                Bitmap bitmap2 = new Bitmap(max, bitmap.Height, bitmap.PixelFormat);
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap2);
                graphics.DrawImage(bitmap, 0, 0);
                graphics.Dispose();
                bitmap.Dispose();
                bitmap = bitmap2;
            }
        }

        /// <summary>
        /// Returns bitmap data output for a given Bitmap input.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="rowBytes"></param>
        /// <param name="stride"></param>
        /// <returns></returns>
        private static byte[] GetPixelBytes(Bitmap bitmap, out int rowBytes, out int stride)
        {
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locks the whole image as 32bpp ARGB read-only, so the byte layout matches the B, G,
            // R, A indexing in both trim methods.
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            int length = bitmapData.Stride * bitmapData.Height;
            byte[] bytes = new byte[length];
            IntPtr scan0 = bitmapData.Scan0;

            // rowBytes counts only the pixel bytes of a row, width × 4, capped at the stride, so
            // the scans skip row padding.
            rowBytes = Math.Min(bitmapData.Stride, bitmap.Width * 4);

            // Copies stride × height bytes and then unlocks, so the bitmap is free to be drawn or
            // disposed after this returns.
            Marshal.Copy(scan0, bytes, 0, length);
            stride = bitmapData.Stride;

            bitmap.UnlockBits(bitmapData);

            return bytes;
        }


        /// <summary>
        /// Unlike text, this uses linear filtering, so scaled images are smoothed. No shader or
        /// blend state is pushed, so the TransparencyMap shader and SourceAlpha blending that
        /// DrawTextureAligned sets stay active after return.
        /// </summary>
        internal void DrawBitmapAt(int x, int y, Bitmap bitmap, ContentAlignment align, bool textureOption, bool flipY)
        {
            var tex = ActiveRenderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, textureOption, true, true);
            DrawTextureAligned(ActiveRenderContext, tex, x, y, align, flipY, true, out _);
            tex.Dispose();
        }

        /// <summary>
        /// Draws a texture in 2D.
        /// </summary>
        /// <param name="texture">Texture to draw.</param>
        /// <param name="x">X-coordinate of lower left corner or upper left corner if flipY is true.</param>
        /// <param name="y">Y-coordinate of lower left corner or upper left corner if flipY is true.</param>
        /// <param name="align"></param>
        /// <param name="flipY">Indicates if the texture is flipped in Y-axis.</param>
        protected void DrawTexture(TextureBase texture, int x, int y, ContentAlignment align, bool flipY = false)
        {
            // Uses the active render context and always sets SourceAlpha blending. The caller
            // keeps ownership of the texture and of the state that changes.
            DrawTextureAligned(ActiveRenderContext, texture, x, y, align, flipY, true, out _);
        }

        internal static void DrawTextureAligned(RenderContextBase renderContext, TextureBase texture, int x, int y, ContentAlignment align, bool flipY, bool setBlendState, out Rectangle bounds)
        {
            // Size is the texture's allocation and BitmapSize the image inside it. When the image
            // fits within the texture width, the quad takes the image size; otherwise it takes the
            // texture size.
            var drawSize = texture.BitmapSize.Width <= texture.Size.Width ? texture.BitmapSize : texture.Size;

            AlignRasterPosition(renderContext, x, y, drawSize.Width, drawSize.Height, align, out var posX, out var posY);
            // TransparencyMap is set before drawing, so callers that need their own shader back
            // must save it first, as DrawBitmapTexture does.
            renderContext.SetShader(shaderType.TransparencyMap, null, false);

            if (setBlendState)
                renderContext.SetState(blendStateType.SourceAlpha, false);

            // uMax is the share of the texture width the image covers. A 100-pixel image in a
            // 128-wide texture gives 0.78125, so unused texels are never sampled.
            var uMax = texture.BitmapSize.Width / (float)texture.Size.Width;
            // flipY only swaps the v range, which mirrors the image vertically while the quad's
            // screen rectangle stays the same.
            var vStart = flipY ? (texture.BitmapSize.Height / (float)texture.Size.Height) : 0;
            var vEnd = flipY ? 0 : (texture.BitmapSize.Height / (float)texture.Size.Height);
            var uMin = 0;

            // The texture coordinates are listed for the four corners in order: (uMin, vStart),
            // (uMax, vStart), (uMax, vEnd), (uMin, vEnd).
            renderContext.DrawQuadWithTextures(texture,
                new[] { uMin, vStart, uMax, vStart, uMax, vEnd, uMin, vEnd }, 255,
                new RectangleF(posX, posY, drawSize.Width, drawSize.Height), 0f, false);

            // Bounds truncate the float position to whole pixels and report the size actually
            // drawn.
            bounds = new Rectangle((int)posX, (int)posY, drawSize.Width, drawSize.Height);
        }

        /// <summary>
        /// Converts an anchor point into the quad's lower-left corner, with y growing upward.
        /// Bottom anchors leave y as is, Middle subtracts half the height, Top subtracts the full
        /// height. Halves use integer division, so a width of 11 shifts by 5. Example: MiddleCenter
        /// at (100, 50) for a 40x20 quad gives (80, 40). Any value outside the nine cases leaves
        /// (0, 0).
        /// </summary>
        private static void AlignRasterPosition(RenderContextBase renderContext, float x, float y, int width, int height, ContentAlignment align, out float rasterX, out float rasterY)
        {
            rasterX = 0;
            rasterY = 0;

            switch (align)
            {

                case ContentAlignment.BottomLeft:
                    rasterX = x;
                    rasterY = y;
                    break;
                case ContentAlignment.BottomCenter:
                    rasterX = x - width / 2;
                    rasterY = y;
                    break;
                case ContentAlignment.BottomRight:
                    rasterX = x - width;
                    rasterY = y;
                    break;
                case ContentAlignment.MiddleLeft:
                    rasterX = x;
                    rasterY = y - height / 2;
                    break;
                case ContentAlignment.MiddleCenter:
                    rasterX = x - width / 2;
                    rasterY = y - height / 2;
                    break;
                case ContentAlignment.MiddleRight:
                    rasterX = x - width;
                    rasterY = y - height / 2;
                    break;
                case ContentAlignment.TopLeft:
                    rasterX = x;
                    rasterY = y - height;
                    break;
                case ContentAlignment.TopCenter:
                    rasterX = x - width / 2;
                    rasterY = y - height;
                    break;
                case ContentAlignment.TopRight:
                    rasterX = x - width;
                    rasterY = y - height;
                    break;
            }

            // The raster position is also stored in the render context, not only returned through
            // the out parameters.
            renderContext.SetRasterPos(rasterX, rasterY);
        }

        /// <summary>
        /// Draws an image containing outlined text.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <param name="textFont"></param>
        /// <param name="textColor"></param>
        /// <param name="outlineColor"></param>
        /// <param name="outlineThickness"></param>
        /// <param name="textAlign"></param>
        protected internal void DrawTextOutlined(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign)
        {
            // Same as DrawTextOutlinedAt, with the drawn rectangle discarded.
            DrawTextOutlinedAt(x, y, text, textFont, textColor, outlineColor, outlineThickness, textAlign, out _);
        }

        internal void DrawTextOutlinedAt(int x, int y, string text, Font textFont, Color textColor, Color outlineColor, float outlineThickness, ContentAlignment textAlign, out Rectangle bounds)
        {
            // Outlined images are always flipped vertically and are never trimmed, unlike
            // GetTextImage.
            var bmp = GetTextOutlinedImage(text, textFont, textColor, outlineColor, RotateFlipType.Rotate180FlipX, outlineThickness);
            DrawBitmapTexture(bmp, x, y, textAlign, out bounds);
            bmp.Dispose();
        }

        #endregion DrawText

        #endregion Text

        #region Images

        /// <summary>
        /// Draws an image filling a rectangle at a specified position.
        /// </summary>
        /// <param name="x">The x-coordinate of the upper-left corner of the rectangle.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the rectangle.</param>
        /// <param name="image"></param>
        protected internal void DrawImage(int x, int y, Bitmap image)
        {
            // Blend state is saved and restored here, but the shader is not, so TransparencyMap
            // stays set after the call.
            ActiveRenderContext.PushBlendState();
            ActiveRenderContext.SetState(blendStateType.SourceAlpha, false);

            var tex = ActiveRenderContext.CreateTexture2D(image, textureFilteringFunctionType.Point, textureFilteringFunctionType.Point, true, true, true, true);

            // Anchored at BottomLeft with the v coordinates flipped, so the top-down GDI+ rows
            // show upright.
            DrawTexture(tex, x, y, ContentAlignment.BottomLeft, true);

            ActiveRenderContext.PopBlendState();

            tex.Dispose();
        }

        /// <summary>
        /// Rasterizes text into a new 32bpp ARGB bitmap sized to the measured string, rounded up.
        /// An empty measurement becomes 1x1. The rotate-flip is applied last, after both Graphics
        /// objects are disposed.
        /// </summary>
        internal static Bitmap RenderTextImage(string text, Font font, Color color, Color fillColor, IntPtr handle, RotateFlipType rotateFlip, bool antialias, bool outlined, Color outlineColor, int outlineThickness)
        {
            Bitmap ret;

            using (System.Drawing.Graphics tempGraphics = System.Drawing.Graphics.FromHwnd(handle))
            {
                SizeF sizeF = tempGraphics.MeasureString(text, font);
                if (sizeF.IsEmpty) sizeF = new SizeF(1, 1);

                ret = new Bitmap((int)Math.Ceiling(sizeF.Width), (int)Math.Ceiling(sizeF.Height), PixelFormat.Format32bppArgb);

                using (System.Drawing.Graphics myGraphics = System.Drawing.Graphics.FromImage(ret))
                {
                    // A fill with alpha strictly between 0 and 255 and no outline is written
                    // straight into pixel memory. Each 32bpp pixel is one int, so width × height
                    // ints cover the image.
                    if (fillColor.A > 0 && fillColor.A < 255 && outlineThickness == 0)
                    {
                        var bitmapData = ret.LockBits(new Rectangle(0, 0, ret.Width, ret.Height), ImageLockMode.ReadWrite, ret.PixelFormat);
                        var scan0 = bitmapData.Scan0;

                        int data = ret.Width * ret.Height;
                        int[] bitmapData1 = new int[data];

                        Marshal.Copy(scan0, bitmapData1, 0, data);

                        int newColor = fillColor.ToArgb();

                        for (int i = 0; i < bitmapData1.Length; i++)
                        {
                            bitmapData1[i] = newColor;
                        }

                        Marshal.Copy(bitmapData1, 0, scan0, data);

                        ret.UnlockBits(bitmapData);
                    }
                    else if (outlineThickness > 0)
                    {
                        // With an outline thickness, the background is cleared to the fill colour
                        // and its corners are rounded. Bitmaps one pixel wide skip the rounding.
                        myGraphics.Clear(fillColor);
                        if (ret.Width > 1) DrawOutlineCorners(ret, fillColor, outlineThickness);
                    }
                    else
                    {
                        // Clearing to Color.Empty, which has ARGB 0, leaves a fully transparent
                        // background.
                        myGraphics.Clear(fillColor);
                    }

                    // Antialiasing picks high-quality smoothing and grid-fitted antialiased text.
                    // Otherwise the fastest modes and the system default text hint are used.
                    if (antialias)
                    {
                        myGraphics.SmoothingMode = SmoothingMode.HighQuality;
                        myGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
                        myGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    }
                    else
                    {
                        myGraphics.SmoothingMode = SmoothingMode.HighSpeed;
                        myGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                        myGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
                    }

                    // When outlined, the stroke width passed is 1 whatever outlineThickness is;
                    // outlineThickness only affects the corner rounding above.
                    if (outlined)
                        DrawOutlinedString(text, font, color, outlineColor, 1, myGraphics, 0, 0); //make the outline appear only 1 pixel thick
                    else
                    {
                        using (var brush = new SolidBrush(color))
                            myGraphics.DrawString(text, font, brush, 0, 0);
                    }
                }
            }

            ret.RotateFlip(rotateFlip);

            return ret;
        }

        /// <summary>
        /// Rounds the corners of a filled background by setting corner pixels to transparent,
        /// cutting a larger notch as thickness grows. At thickness 2 or 3, a copy of fillColor at
        /// alpha 127 then softens the notch edge. SetPixel throws outside the bitmap, so thickness
        /// 2 needs at least 3 pixels each way and thickness above 2 needs at least 6.
        /// </summary>
        private static void DrawOutlineCorners(Bitmap bitmap, Color fillColor, int thickness)
        {
            bitmap.SetPixel(0, 0, Color.Transparent); //the 4 corners
            bitmap.SetPixel(bitmap.Width - 1, 0, Color.Transparent);
            bitmap.SetPixel(0, bitmap.Height - 1, Color.Transparent);
            bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1, Color.Transparent);


            if (thickness > 1)
            {
                bitmap.SetPixel(0, 0, Color.Transparent); //the corners
                bitmap.SetPixel(1, 0, Color.Transparent);
                bitmap.SetPixel(0, 1, Color.Transparent);
                bitmap.SetPixel(1, 1, Color.Transparent);
                bitmap.SetPixel(2, 0, Color.Transparent);
                bitmap.SetPixel(0, 2, Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 2, 0, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, 0, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 2, Color.Transparent);

                bitmap.SetPixel(1, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 2, Color.Transparent);
                bitmap.SetPixel(1, bitmap.Height - 2, Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 3, Color.Transparent);
                bitmap.SetPixel(2, bitmap.Height - 1, Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 2, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 2, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 3, Color.Transparent);
            }

            if (thickness > 2)
            {
                bitmap.SetPixel(3, 0, Color.Transparent); //the corners
                bitmap.SetPixel(4, 0, Color.Transparent);
                bitmap.SetPixel(5, 0, Color.Transparent);
                bitmap.SetPixel(0, 3, Color.Transparent);
                bitmap.SetPixel(0, 4, Color.Transparent);
                bitmap.SetPixel(0, 5, Color.Transparent);
                bitmap.SetPixel(2, 1, Color.Transparent);
                bitmap.SetPixel(3, 1, Color.Transparent);
                bitmap.SetPixel(4, 1, Color.Transparent);
                bitmap.SetPixel(1, 2, Color.Transparent);
                bitmap.SetPixel(1, 3, Color.Transparent);
                bitmap.SetPixel(1, 4, Color.Transparent);
                bitmap.SetPixel(2, 2, Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 4, 0, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, 0, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 6, 0, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 3, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 4, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 5, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 4, 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 2, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 3, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 4, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, 2, Color.Transparent);

                bitmap.SetPixel(3, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(4, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(5, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 1 - 3, Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 1 - 4, Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 1 - 5, Color.Transparent);
                bitmap.SetPixel(2, bitmap.Height - 1 - 1, Color.Transparent);
                bitmap.SetPixel(3, bitmap.Height - 1 - 1, Color.Transparent);
                bitmap.SetPixel(4, bitmap.Height - 1 - 1, Color.Transparent);
                bitmap.SetPixel(1, bitmap.Height - 1 - 2, Color.Transparent);
                bitmap.SetPixel(1, bitmap.Height - 1 - 3, Color.Transparent);
                bitmap.SetPixel(1, bitmap.Height - 1 - 4, Color.Transparent);
                bitmap.SetPixel(2, bitmap.Height - 1 - 2, Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 4, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 6, bitmap.Height - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1 - 3, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1 - 4, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1 - 5, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1 - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 4, bitmap.Height - 1 - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 1 - 1, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1 - 2, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1 - 3, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1 - 4, Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1 - 2, Color.Transparent);
            }

            // fillColor with its alpha replaced by 127, used to half-blend the edge of each notch.
            Color transparentBlack = Color.FromArgb(127, fillColor);

            if (thickness == 2)
            {
                bitmap.SetPixel(1, 1, transparentBlack);
                bitmap.SetPixel(bitmap.Width - 2, 1, transparentBlack);
                bitmap.SetPixel(1, bitmap.Height - 2, transparentBlack);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 2, transparentBlack);
            }
            else if (thickness == 3)
            {
                bitmap.SetPixel(2, 2, transparentBlack);
                bitmap.SetPixel(1, 4, transparentBlack);
                bitmap.SetPixel(4, 1, transparentBlack);

                bitmap.SetPixel(bitmap.Width - 3, 2, transparentBlack);
                bitmap.SetPixel(bitmap.Width - 2, 4, transparentBlack);
                bitmap.SetPixel(bitmap.Width - 5, 1, transparentBlack);

                bitmap.SetPixel(2, bitmap.Height - 3, transparentBlack);
                bitmap.SetPixel(1, bitmap.Height - 5, transparentBlack);
                bitmap.SetPixel(4, bitmap.Height - 2, transparentBlack);
                
                bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 3, transparentBlack);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 5, transparentBlack);
                bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 2, transparentBlack);
            }
        }

        /// <summary>
        /// Gets an image containing outlined text. 
        /// </summary>
        /// <param name="text">The string to draw.</param>
        /// <param name="font">A <see cref="System.Drawing.Font"/> object that represents the font to be drawn.</param>
        /// <param name="color">A <see cref="System.Drawing.Color"/> object containing the color of the text.</param>
        /// <param name="outlineColor">A <see cref="System.Drawing.Color"/> object containing the color of the background.</param>
        /// <param name="rotateFlip">A <see cref="System.Drawing.RotateFlipType"/> value that represents the rotation to be applied to the resulting image.</param>
        /// <param name="thickness"></param>
        protected internal static Bitmap GetTextOutlinedImage(string text, Font font, Color color, Color outlineColor, RotateFlipType rotateFlip, float thickness)
        {
            // Builds outlined text on a transparent bitmap with no background fill, always
            // antialiased.
            Bitmap bitmap = null;

            // Measures with a Graphics for handle zero instead of a control's handle, so no
            // workspace instance is needed.
            using (System.Drawing.Graphics tempGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                SizeF sizeF = tempGraphics.MeasureString(text, font);
                if (sizeF.IsEmpty) sizeF = new SizeF(1, 1);

                // Adds the outline thickness to both dimensions so the stroke around the glyphs
                // fits inside the bitmap.
                bitmap = new Bitmap((int)Math.Ceiling(sizeF.Width + thickness), (int)Math.Ceiling(sizeF.Height + thickness));

                using (System.Drawing.Graphics myGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    myGraphics.SmoothingMode = SmoothingMode.HighQuality;
                    myGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    myGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                    DrawOutlinedString(text, font, color, outlineColor, thickness, myGraphics, 0, 0);
                }
            }

            // The flip runs after drawing, in the same order as RenderTextImage.
            bitmap.RotateFlip(rotateFlip);

            return bitmap;
        }
        #endregion Images

        #endregion Rendering

        #endregion
    }
}
