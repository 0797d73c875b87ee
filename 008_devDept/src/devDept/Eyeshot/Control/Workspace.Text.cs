/*
 * Turns the workspace scene and strings into bitmaps and draws them in screen space over the
 * scene. Text follows one path. GDI+ renders it into a 32-bit ARGB bitmap (RenderTextBitmap or
 * GetTextOutlinedImage), and the bitmap may be trimmed on the right. It is then uploaded as a
 * texture through the render context in aplg, placed by ComputeAlignedPosition and drawn as a quad
 * by DrawTextureAligned, after which the bitmap and the texture are disposed.
 * GetPresetManagerThumbnail briefly resizes the control, renders one frame into a bitmap, restores
 * the size and scales the capture down. The rest loads per-font glyph data for text styles and
 * reports the open block or block reference from openBlockStack.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Graphics;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using static devDept.Eyeshot.Environment;

#endregion

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        #region Methods

        #region Public

        /// <summary>
        /// Gets an image thumbnail of the workspace.
        /// </summary>
        /// <param name="thumbnailSize">The size of the image.</param>
        public System.Drawing.Bitmap GetPresetManagerThumbnail(int thumbnailSize)
        {
            #region First

            // The control size is divided by the scaling level to get unscaled pixels. For
            // example, 2048x1024 at a scaling level of 2.0 gives 1024x512, which FitSize then
            // brings to 512x256.
            Size thumbSize = Size;
            int width = (int)(thumbSize.Width / GetScalingLevel().Width);
            int height = (int)(thumbSize.Height / GetScalingLevel().Height);

            Size size = FitSize(new Size(width, height), 512);

            // The current size is saved so the control can be put back after the off-screen
            // render.
            double actualControlWidth = this.Width;
            double actualControlHeight = this.Height;

            this.Size = size;

            // this.Size is read back after the assignment, so the bitmap is allocated at whatever
            // size the control reports rather than the requested one.
            size = this.Size;
            // anur stays true for the whole capture and is reset just before the method returns.
            anur = true;
            // The frame is drawn at scale 1 with the overlay and all UI elements. It captures the
            // surface instead of swapping buffers, and uses this workspace's Entities, Blocks and
            // aplg.
            DrawSceneParams dsp = new DrawSceneParams
            {
                DrawScale = 1f,
                LineWeightFactor = 1f,
                DrawOverlay = true,
                DesignTime = true,
                SwapBuffer = false,
                CaptureSurface = true,
                DrawAllUIElements = true,
                Thumbnail = true,
                Entities = this.Entities,
                Blocks = this.Blocks,
                RenderContext = this.aplg,
            };

            // The locked pixel format follows dsp.Bpp: 4 bytes per pixel locks as 32bpp ARGB and
            // any other value as 24bpp RGB. The capture then writes straight into the bitmap's
            // memory.
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            System.Drawing.Imaging.BitmapData bitmapData = bmp.LockBits(new Rectangle(0, 0, size.Width, size.Height),
                   ImageLockMode.WriteOnly, dsp.Bpp == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            // DrawSceneToBitmap renders through RenderScene into the locked bits, and UnlockBits
            // commits them to the bitmap.
            DrawSceneToBitmap(dsp, 0, 0, size.Width, size.Height, bitmapData, null, true, RenderScene);
            bmp.UnlockBits(bitmapData);
            // Rotate180FlipX is the same as a plain vertical flip, so the captured rows end up in
            // the opposite order.
            bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
            // The saved size is restored and OnResize is raised, so the control is laid out again
            // at its normal dimensions before the thumbnail is scaled.
            this.Width = actualControlWidth;
            this.Height = actualControlHeight;
            OnResize(new EventArgs());
            // The thumbnail edge is capped at 256, and the aspect ratio comes from the restored
            // control size. For example, a 2048x1024 control with thumbnailSize 300 yields a
            // 256x128 image.
            if (thumbnailSize > 256)
                thumbnailSize = 256;
            // The Bitmap(image, size) constructor rescales the whole capture into the smaller
            // bitmap. The full-size capture is then disposed.
            Bitmap returnBmp = new Bitmap(bmp, FitSize(this.Size, thumbnailSize));
            bmp.Dispose();
            anur = false;
            return returnBmp;

            #endregion
        }

        /// <summary>
        /// Scales the size so that its longer side matches the given length, keeping the aspect ratio.
        /// </summary>
        internal static Size FitSize(Size size, int length)
        {
            // The longer side becomes length and the other side is derived from the aspect ratio,
            // then truncated. For example, with length 256, 1000x500 gives 256x128 and 500x1000
            // gives 128x256. A square takes the else branch and yields length x length.
            int width = size.Width;
            int height = size.Height;
            double aspectRatio = (double)width / (double)height;

            if (width > height)
            {
                width = length;
                height = (int)(width / aspectRatio);
            }
            else
            {
                height = length;
                width = (int)(height * aspectRatio);
            }

            return new Size(width, height);
        }

        #endregion

        #endregion

        /// <summary>
        /// Gets the manipulator used to graphically position the selected entities.
        /// </summary>
        [Category("Workspace")]
        [Description("Gets or sets the manipulator used to graphically position the selected entities.")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ObjectManipulator ActiveManipulator
        {
            get { return objectManipulator; }
            set
            {
                // aplg is made current, when present, before the old manipulator is disposed and
                // before the UI elements are recompiled, so both steps act on this workspace's
                // render context.
                if (aplg != null)
                    aplg.MakeCurrent();

                if (objectManipulator != null)
                    objectManipulator.Dispose();

                // The new manipulator is linked back to this workspace through altr and then
                // checks its default layer name against it. value must not be null, because it is
                // dereferenced right away.
                objectManipulator = value;
                objectManipulator.altr = this;

                objectManipulator.CheckAndFixDefaultLayerName(this);

                // UI elements are compiled only once a render context exists. A redraw is
                // requested either way.
                if (aplg != null)
                    CompileUserInterfaceElements();

                RequestRedraw();
            }
        }

        /// <summary>
        /// Returns the FullParents stack carried by the given draw parameters.
        /// </summary>
        private Stack<BlockReference> GetFullParentStack(DrawParams data)
        {
            return data.FullParents;
        }

        /// <summary>
        /// The property is hidden from the property grid and from designer serialization. It reads
        /// and writes the anwy field directly.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TurboSettings Turbo
        {
            get { return anwy; }
            set { anwy = value; }
        }

        #region Drawing Text

        /// <summary>
        /// Draws 2D text inside the Workspace without background and should be used inside the DrawOverlay event handler.
        /// </summary>
        /// <param name="x">Specifies the text x position in two-dimensional coordinates.</param>
        /// <param name="y">Specifies the text y position in two-dimensional coordinates.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="textFont">Font used to draw text.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="textAlign">Alignment of the text compared to its position in plane.</param>
        /// <returns>The size of the bitmap including the text.</returns>
        protected internal Size DrawText(int x, int y, string text, Font textFont, System.Drawing.Color textColor, ContentAlignment textAlign)
        {
            // Passing Color.Empty as the fill gives a background with zero alpha, so GetTextImage
            // crops only for non-left alignments. textColor must not itself have an ARGB value of
            // zero, or GetTextImage throws.
            return DrawText(x, y, text, textFont, textColor, System.Drawing.Color.Empty, textAlign, RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Draws 2D text inside the Workspace.
        /// </summary>
        /// <param name="x">Specifies the text x position in two-dimensional coordinates.</param>
        /// <param name="y">Specifies the text y position in two-dimensional coordinates.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="textFont">Font used to draw text.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="fillColor">Color of the background.</param>
        /// <param name="textAlign">Alignment of the text compared to its position in plane.</param>
        /// <returns>The size of the text.</returns>
        protected internal Size DrawText(int x, int y, string text, Font textFont, System.Drawing.Color textColor, System.Drawing.Color fillColor, ContentAlignment textAlign)
        {
            // Rotate180FlipX, a vertical flip, is the orientation applied to text bitmaps drawn
            // through the shorter overloads.
            return DrawText(x, y, text, textFont, textColor, fillColor, textAlign, RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Draws 2D text inside the Workspace.
        /// </summary>
        /// <param name="x">Specifies the text x position in two-dimensional coordinates.</param>
        /// <param name="y">Specifies the text y position in two-dimensional coordinates.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="textFont">Font used to draw text.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="fillColor">Color of the background.</param>
        /// <param name="textAlign">Alignment of the text compared to its position in plane.</param>
        /// <param name="rotateFlip">How to perform rotation and mirroring on the resulting bitmap, Rotate180FlipX by default.</param>
        /// <returns>The size of the text.</returns>
        protected internal Size DrawText(int x, int y, string text, Font textFont, System.Drawing.Color textColor, System.Drawing.Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip)
        {
            // The returned size is the area actually drawn, which after cropping can be narrower
            // than the measured string.
            RenderTextBounds(x, y, text, textFont, textColor, fillColor, textAlign, rotateFlip, out Rectangle bounds);
            return bounds.Size;
        }

        #endregion

        internal void RenderTextBounds(int x, int y, string text, Font font, System.Drawing.Color color, System.Drawing.Color fillColor, ContentAlignment align, RotateFlipType rotateFlip, out Rectangle bounds)
        {
            // The bitmap is needed only to build the texture, so it is disposed as soon as it has
            // been placed. bounds reports the screen rectangle it covered.
            Bitmap bmp = GetTextImage(text, font, color, fillColor, align, rotateFlip);
            PlaceTextureAt(bmp, x, y, align, out bounds);
            bmp.Dispose();
        }

        private void PlaceTextureAt(Bitmap bitmap, int x, int y, ContentAlignment align, out Rectangle bounds)
        {
            // Text textures use nearest filtering, so glyph pixels are sampled without blending.
            // Shader and blend state are pushed before the draw and popped in reverse order
            // afterward, which leaves the caller's render state unchanged. The texture lives for
            // this one draw only.
            TextureBase tex = aplg.CreateTexture2D(bitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, false, true, true, true);
            aplg.PushShader();
            aplg.PushBlendState();
            DrawTextureAligned(aplg, tex, x, y, align, false, true, out bounds);
            aplg.PopBlendState();
            aplg.PopShader();
            tex.Dispose();
        }

        /// <summary>
        /// Gets a GDI+ bitmap of the desired text.
        /// Note: This method is not thread safe since it calls Graphics.FromHwnd.
        /// </summary>
        /// <param name="text">The text.</param> 
        /// <param name="font">The font used to draw text.</param>
        /// <param name="color">Color of the text.</param>
        /// <param name="fillColor">Color of the background.</param>
        /// <param name="textAlign">Alignment of the text compared to its position in plane.</param>
        /// <param name="rotateFlip">How to perform rotation and mirroring on the resulting bitmap, Rotate180FlipX by default.</param>
        /// <param name="antialias">Perform antyaliasing for a rounder-looking text, True by default.</param>
        protected Bitmap GetTextImage(string text, Font font, System.Drawing.Color color, System.Drawing.Color fillColor, ContentAlignment textAlign, RotateFlipType rotateFlip, bool antialias = true)
        {
            // Text and fill with the same ARGB value are rejected up front. The text would be
            // indistinguishable from its background, and the crop scan compares pixels against the
            // fill color.
            if (color.ToArgb() == fillColor.ToArgb())
                throw new EyeshotException(ResourceStrings.GetString(984986452));
            // The text is measured with the control's window handle. outline is off and the corner
            // radius is 0, so no corners are softened.
            Bitmap bitmap = RenderTextBitmap(text, font, color, fillColor, GetControlHandle(), rotateFlip, antialias, false, System.Drawing.Color.Empty, 0);
            // && binds tighter than ||, so the bitmap is cropped when the background has any
            // alpha, or when the alignment is none of the three left alignments. With a
            // transparent background and a left alignment, spare width on the right does not move
            // the text, so it is kept.
            bool crop = fillColor.A > 0 || textAlign != ContentAlignment.BottomLeft && textAlign != ContentAlignment.MiddleLeft && textAlign != ContentAlignment.TopLeft;
            if (crop)
                CropRight(ref bitmap, fillColor);
            return bitmap;
        }

        /// <summary>
        /// Removed blank spaces on left and right side of the texture
        /// </summary>
        private static void CropBackground(ref Bitmap bitmap, System.Drawing.Color background)
        {
            // Every row is scanned for columns that differ from the background. With a transparent
            // background only the alpha byte is tested (offset 3, in B, G, R, A memory order).
            // Otherwise all four channels must match the background. bw and fw track the leftmost
            // and rightmost such byte offsets.
            byte[] bytes = GetPixelBytes(bitmap, out int pixelBytesWidth, out int rowAlignedStride);

            int bw = pixelBytesWidth;
            int fw = 0;

            int i = 0;
            if (background.A == 0)
            {
                for (int postIt = 0; postIt < bitmap.Height; postIt++)
                {
                    int j = i + 3;
                    for (int bytewidth = 0; bytewidth < pixelBytesWidth; bytewidth += 4)
                    {
                        if (bytes[j] != 0)
                        {
                            if (bytewidth > fw)
                                fw = bytewidth;
                            if (bytewidth < bw)
                                bw = bytewidth;
                        }
                        j += 4;
                    }
                    i += rowAlignedStride;
                }
            }
            else
            {
                for (int postIt = 0; postIt < bitmap.Height; postIt++)
                {
                    int j = i;
                    for (int bytewidth = 0; bytewidth < pixelBytesWidth; bytewidth += 4)
                    {
                        byte B = bytes[j + 0];
                        byte G = bytes[j + 1];
                        byte R = bytes[j + 2];
                        byte A = bytes[j + 3];
                        if ((R != background.R) || (G != background.G) || (B != background.B) || (A != background.A)) //non è il colore di sfondo, è una parte di testo
                        {
                            if (bytewidth > fw)
                                fw = bytewidth;
                            if (bytewidth < bw)
                                bw = bytewidth;
                        }
                        j += 4;
                    }
                    i += rowAlignedStride;
                }
            }

            // Byte offsets become pixel columns and are widened by one on each side. For example,
            // ink in columns 10 to 40 (bytes 40 to 160) gives bw 9 and fw 41, so the result is 32
            // pixels wide and the source is drawn 9 pixels to the left.
            bw = bw / 4;
            fw = fw / 4;
            bw -= 1;
            fw += 1;

            if (fw > 0 && fw < bitmap.Width || bw > 0 && bw < bitmap.Width)
            {
                Bitmap resizedBmp = new Bitmap(fw - bw, bitmap.Height, bitmap.PixelFormat);
                System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(resizedBmp);
                gr.DrawImage(bitmap, -bw, 0);
                gr.Dispose();
                bitmap.Dispose();
                bitmap = resizedBmp;
            }
        }

        private void CropRight(ref Bitmap bitmap, System.Drawing.Color background)
        {
            // Only the rightmost column that holds text is tracked, and the left edge is always
            // kept. The alpha-only test and the full BGRA test follow the same rules as in
            // CropBackground.
            byte[] bytes = GetPixelBytes(bitmap, out int pixelBytesWidth, out int rowAlignedStride);
            int i = 0;
            int w = 0;
            if (background.A == 0)
            {
                for (int postIt = 0; postIt < bitmap.Height; postIt++)
                {
                    int j = i + 3;
                    for (int bytewidth = 0; bytewidth < pixelBytesWidth; bytewidth += 4)
                    {
                        if (bytes[j] != 0) //non è il colore di sfondo, è una parte di testo
                        {
                            if (bytewidth > w)
                                w = bytewidth;
                        }
                        j += 4;
                    }
                    i += rowAlignedStride;
                }
            }
            else
            {
                for (int postIt = 0; postIt < bitmap.Height; postIt++)
                {
                    int j = i;
                    for (int bytewidth = 0; bytewidth < pixelBytesWidth; bytewidth += 4)
                    {
                        byte B = bytes[j + 0];
                        byte G = bytes[j + 1];
                        byte R = bytes[j + 2];
                        byte A = bytes[j + 3];
                        if ((R != background.R) || (G != background.G) || (B != background.B) || (A != background.A)) //non è il colore di sfondo, è una parte di testo
                        {
                            if (bytewidth > w)
                                w = bytewidth;
                        }
                        j += 4;
                    }
                    i += rowAlignedStride;
                }
            }
            // w turns from a byte offset into a pixel column and gains a margin of one sixth of
            // the height. For example, a rightmost ink column of 50 in an 18-pixel-high bitmap
            // gives 53. With no ink at all, w is just Height/6.
            w = w / 4;
            w += bitmap.Height / 6;

            // The bitmap is cropped only when the new width is positive and smaller than the
            // current one. The new bitmap keeps the height and pixel format, and the old one is
            // disposed and replaced through the ref parameter.
            if (w > 0 && w < bitmap.Width)
            {
                Bitmap resizedBmp = new Bitmap(w, bitmap.Height, bitmap.PixelFormat);
                System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(resizedBmp);
                gr.DrawImage(bitmap, 0, 0);
                gr.Dispose();
                bitmap.Dispose();
                bitmap = resizedBmp;
            }
        }

        private static byte[] GetPixelBytes(Bitmap bitmap, out int pixelBytesWidth, out int stride)
        {
            // Locking as Format32bppArgb makes GDI+ supply 4 bytes per pixel whatever the bitmap's
            // own format. The crop scans rely on this when they step by 4.
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int byteCount = bmpData.Stride * bmpData.Height;
            byte[] bytes = new byte[byteCount];
            IntPtr ptr = bmpData.Scan0;
            // pixelBytesWidth counts the bytes per row that hold pixels, capped by the stride so a
            // scan never reads a row's padding. The stride is returned separately for stepping
            // from one row to the next.
            pixelBytesWidth = Math.Min(bmpData.Stride, bitmap.Width * 4);
            // The pixels are copied out before unlocking, so the caller scans the returned array
            // instead of the bitmap's memory.
            System.Runtime.InteropServices.Marshal.Copy(ptr, bytes, 0, byteCount);
            stride = bmpData.Stride;
            bitmap.UnlockBits(bmpData);

            return bytes;
        }

        internal void DrawBitmapTexture(int x, int y, Bitmap bitmap, ContentAlignment align, bool textureOption, bool flipY)
        {
            // Images use linear filtering, unlike the nearest filtering used for text. The texture
            // exists only for this draw, and the computed bounds are discarded.
            TextureBase tex = aplg.CreateTexture2D(bitmap, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, true, textureOption, true, true);
            DrawTextureAligned(aplg, tex, x, y, align, flipY, true, out Rectangle bounds);
            tex.Dispose();
        }

        protected void DrawTexture(TextureBase texture, int x, int y, ContentAlignment align, bool flipY = false)
        {
            // The caller owns texture and disposes of it. This method only draws it, and
            // DrawTextureAligned sets the blend state.
            DrawTextureAligned(this.aplg, texture, x, y, align, flipY, true, out Rectangle bounds);
        }

        /// <summary>Draws a texture at the given screen position with the specified alignment.</summary>
        internal static void DrawTextureAligned(RenderContextBase context, TextureBase texture, int x, int y, ContentAlignment align,
                                             bool flipY, bool setBlendState, out Rectangle bounds)
        {
            // A texture may be padded to a larger size than its bitmap. Only the bitmap area is
            // drawn, so the padding never shows on screen.
            Size s = new Size(Math.Min(texture.BitmapSize.Width, texture.Size.Width), Math.Min(texture.BitmapSize.Height, texture.Size.Height));
            // Alignment is computed from the clamped size, so the bitmap's own dimensions place
            // the quad, not the padded texture's.
            ComputeAlignedPosition(context, x, y, s.Width, s.Height, align, out float mLeft, out float mTop);
            context.SetShader(shaderType.ScreenSpaceTextureMapping, null, false);

            // Callers that manage the blend state themselves pass false to keep theirs.
            if (setBlendState)
                context.SetState(blendStateType.ScreenSpaceTextureMapping);

            //rigiro le texture per quadrarle al formato dell'immagine
            float xCoeff, yCoeff;
            float right, top, bottom;

            // u runs from 0 to right, and v up to the used fraction of the texture height. For
            // example, a 100x20 bitmap in a 128x32 texture gives right 0.78125 and a v extent of
            // 0.625. Without flipY the four corners get v values 0, 0, 0.625, 0.625 in order.
            // flipY reverses them to 0.625, 0.625, 0, 0, mirroring the image vertically.
            if (!flipY)
            {
                right = texture.BitmapSize.Width / (float)texture.Size.Width;
                bottom = texture.BitmapSize.Height / (float)texture.Size.Height;

                xCoeff = 0;
                top = bottom;
                yCoeff = 0;
            }
            else
            {
                right = texture.BitmapSize.Width / (float)texture.Size.Width;
                top = texture.BitmapSize.Height / (float)texture.Size.Height;
                bottom = 0;

                xCoeff = 0;
                yCoeff = top;
            }

            float[] texCoords = { xCoeff, yCoeff, right, yCoeff, right, bottom, xCoeff, bottom };

            // The quad covers the aligned position at the clamped size. bounds truncates the float
            // position to whole pixels.
            context.DrawQuadWithTextures(texture, texCoords, 255, new RectangleF(mLeft, mTop, s.Width, s.Height), 0f, false);

            bounds = new Rectangle((int)mLeft, (int)mTop, s.Width, s.Height);
        }

        /// <summary>Computes the position of a rectangle of the given size aligned to the reference point (X,Y) and sets the raster position there.</summary>
        private static void ComputeAlignedPosition(RenderContextBase context, float x, float y, int width, int height, ContentAlignment align, out float left, out float bottom)
        {
            // left and bottom stay 0 for any value outside the nine named alignments. Width and
            // height are halved with integer division, so a 101-pixel width centers at x - 50. The
            // box spans bottom to bottom + height, so y is the lower edge for bottom alignments
            // and the upper edge for top ones. For example, TopRight at (200, 100) with an 80x20
            // box gives left 120 and bottom 80.
            left = 0;
            bottom = 0;

            switch (align)
            {
                case ContentAlignment.BottomLeft:
                    left = x; bottom = y; break;
                case ContentAlignment.BottomCenter:
                    left = x - width / 2; bottom = y; break;
                case ContentAlignment.BottomRight:
                    left = x - width; bottom = y; break;
                case ContentAlignment.MiddleLeft:
                    left = x; bottom = y - height / 2; break;
                case ContentAlignment.MiddleCenter:
                    left = x - width / 2; bottom = y - height / 2; break;
                case ContentAlignment.MiddleRight:
                    left = x - width; bottom = y - height / 2; break;
                case ContentAlignment.TopLeft:
                    left = x; bottom = y - height; break;
                case ContentAlignment.TopCenter:
                    left = x - width / 2; bottom = y - height; break;
                case ContentAlignment.TopRight:
                    left = x - width; bottom = y - height; break;
            }

            // The raster position is set on the context as well as being returned through the out
            // parameters.
            context.SetRasterPos(left, bottom);
        }

        #region Instance Methods

        /// <summary>Draws an outlined text at screen coordinates. Should be used inside Workspace's DrawOverlays event handler</summary> 
        /// <param name="x">Specifies the text x position in two-dimensional coordinates.</param>
        /// <param name="y">Specifies the text y position in two-dimensional coordinates.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="textFont">Font used to draw text.</param>
        /// <param name="textColor">Color of the text.</param>
        /// <param name="outlineColor">Color of the text outline.</param>
        /// <param name="outlineThickness">Thickness of the outline.</param>
        /// <param name="textAlign">Alignment of the text compared to its position in plane.</param>
        protected internal void DrawTextOutlined(int x, int y, string text, System.Drawing.Font textFont,
            System.Drawing.Color textColor, System.Drawing.Color outlineColor, float outlineThickness, ContentAlignment textAlign)
        {
            // The bounds of the drawn text are computed by PlaceOutlinedText but not passed back
            // to the caller.
            PlaceOutlinedText(x, y, text, textFont, textColor, outlineColor, outlineThickness, textAlign, out Rectangle bounds);
        }

        internal void PlaceOutlinedText(int x, int y, string text, System.Drawing.Font font, System.Drawing.Color color,
                                     System.Drawing.Color outlineColor, float thickness, ContentAlignment align, out Rectangle bounds)
        {
            // The outlined bitmap is always flipped with Rotate180FlipX, matching plain text. It
            // then takes the same nearest-filtered texture path and is disposed.
            Bitmap bmp = GetTextOutlinedImage(text, font, color, outlineColor, RotateFlipType.Rotate180FlipX, thickness);
            PlaceTextureAt(bmp, x, y, align, out bounds);
            bmp.Dispose();
        }

        /// <summary>Draws an image at screen coordinates. Should be used inside Workspace's DrawOverlays event handler</summary> 
        protected internal void DrawImage(int x, int y, Bitmap image)
        {
            // Only the blend state is saved and restored here; unlike PlaceTextureAt, no shader
            // push and pop surrounds the draw.
            aplg.PushBlendState();
            aplg.SetState(blendStateType.ScreenSpaceTextureMapping);

            TextureBase tex = aplg.CreateTexture2D(image, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, true, true, true);

            // BottomLeft alignment puts the image's lower-left corner at (x, y). flipY is set
            // because the image is uploaded without the in-memory vertical flip that text bitmaps
            // get.
            DrawTexture(tex, x, y, ContentAlignment.BottomLeft, true);

            // The blend state is popped before the texture, which served only this draw, is
            // disposed.
            aplg.PopBlendState();

            tex.Dispose();
        }

        /// <param name="antialias">Perform antialiasing for a rounder-looking text, true by default.</param>
        internal static Bitmap RenderTextBitmap(string text, System.Drawing.Font font, System.Drawing.Color color, System.Drawing.Color fillColor, IntPtr handle, RotateFlipType rotateFlip, bool antialias, bool outline, System.Drawing.Color outlineColor, int cornerRadius)
        {
            // A Graphics for the window handle supplies the measuring device. An empty measurement
            // (both sides zero) becomes 1x1, so the Bitmap constructor never gets a zero size.
            // Both sides are rounded up, so no measured fraction is clipped.
            Bitmap bmp;
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(handle))
            {
                SizeF size = gr.MeasureString(text, font);
                if (size.IsEmpty)
                    size = new SizeF(1, 1);

                bmp = new Bitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), PixelFormat.Format32bppArgb);
                using (System.Drawing.Graphics gr2 = System.Drawing.Graphics.FromImage(bmp))
                using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(color))
                {
                    // The background fill has three cases. A partly transparent fill with no
                    // corner radius is written as the raw ARGB value into every pixel. A positive
                    // corner radius clears the bitmap and then softens its corners. Any other
                    // fill, fully transparent or fully opaque, is a plain Clear.
                    if (fillColor.A > 0 && fillColor.A < 255 && cornerRadius == 0)
                    {
                        Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                        BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);
                        IntPtr ptr = bmpData.Scan0;

                        // One int holds one pixel, Width*Height of them. For 32bpp ARGB each row
                        // is exactly Width*4 bytes, so the copy covers the whole locked area.
                        int bytes = bmp.Width * bmp.Height;
                        int[] rgbValues = new int[bytes];
                        System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);

                        int colorARGB = fillColor.ToArgb();
                        for (int counter = 0; counter < rgbValues.Length; counter++)
                            rgbValues[counter] = colorARGB;

                        // Copy the ARGB values back to the bitmap
                        System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);

                        bmp.UnlockBits(bmpData);
                    }
                    else
                        if (cornerRadius > 0)
                    {
                        gr2.Clear(fillColor);

                        // Corner softening is skipped for bitmaps one pixel wide.
                        if (bmp.Width > 1)
                            SoftenCorners(bmp, fillColor, cornerRadius);
                    }
                    else
                        gr2.Clear(fillColor);

                    if (antialias) // Rimozione seghettature (anti-aliasing).
                    {
                        gr2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        gr2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                        gr2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    }
                    else
                    {
                        gr2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                        gr2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                        gr2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    }

                    if (outline) // Scrittura contorno.
                    {
                        // This outline path always uses a thickness of 1, whatever font size is
                        // given.
                        DrawOutlinedString(text, font, color, outlineColor, 1f, gr2, 0f, 0f);
                    }
                    else // Scrittura normale.
                    {
                        gr2.DrawString(text, font, sb, 0, 0);
                    }
                }
            }

            // The flip happens after all drawing, so the text is laid out upright first.
            bmp.RotateFlip(rotateFlip);

            return bmp;
        }

        /// <summary>
        /// Make borders transparent
        /// </summary>
        private static void SoftenCorners(Bitmap bitmap, System.Drawing.Color background, int radius)
        {
            // Radius 1 clears only the four corner pixels. Radius 2 and above also clears a small
            // triangle of pixels at each corner. Radius 3 and above extends it to six pixels along
            // each edge. Radii 2 and 3 then repaint some inner pixels with the background at alpha
            // 127 for a softer edge. Larger radii get the same cleared pattern as 3 but no
            // half-alpha pixels.
            bitmap.SetPixel(0, 0, System.Drawing.Color.Transparent);
            bitmap.SetPixel(bitmap.Width - 1, 0, System.Drawing.Color.Transparent);
            bitmap.SetPixel(0, bitmap.Height - 1, System.Drawing.Color.Transparent);
            bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 1, System.Drawing.Color.Transparent);

            if (radius > 1)
            {
                bitmap.SetPixel(0, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(2, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, 2, System.Drawing.Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 2, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 2, System.Drawing.Color.Transparent);

                bitmap.SetPixel(1, bitmap.Height - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, bitmap.Height - 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, bitmap.Height - 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(2, bitmap.Height - 1, System.Drawing.Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 3, System.Drawing.Color.Transparent);
            }

            // This block addresses pixels up to index 5 from every edge, so for radius 3 and above
            // SetPixel throws on bitmaps smaller than 6x6.
            if (radius > 2)
            {
                bitmap.SetPixel(3, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(4, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(5, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, 5, System.Drawing.Color.Transparent);
                bitmap.SetPixel(2, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(3, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(4, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(2, 2, System.Drawing.Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 4, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 6, 0, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, 5, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 4, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, 2, System.Drawing.Color.Transparent);

                bitmap.SetPixel(3, bitmap.Height - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(4, bitmap.Height - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(5, bitmap.Height - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, (bitmap.Height - 1) - 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, (bitmap.Height - 1) - 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(0, (bitmap.Height - 1) - 5, System.Drawing.Color.Transparent);
                bitmap.SetPixel(2, (bitmap.Height - 1) - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(3, (bitmap.Height - 1) - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(4, (bitmap.Height - 1) - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, (bitmap.Height - 1) - 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, (bitmap.Height - 1) - 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(1, (bitmap.Height - 1) - 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(2, (bitmap.Height - 1) - 2, System.Drawing.Color.Transparent);

                bitmap.SetPixel(bitmap.Width - 4, (bitmap.Height - 1), System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, (bitmap.Height - 1), System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 6, (bitmap.Height - 1), System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, (bitmap.Height - 1) - 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, (bitmap.Height - 1) - 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 1, (bitmap.Height - 1) - 5, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, (bitmap.Height - 1) - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 4, (bitmap.Height - 1) - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 5, (bitmap.Height - 1) - 1, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, (bitmap.Height - 1) - 2, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, (bitmap.Height - 1) - 3, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 2, (bitmap.Height - 1) - 4, System.Drawing.Color.Transparent);
                bitmap.SetPixel(bitmap.Width - 3, (bitmap.Height - 1) - 2, System.Drawing.Color.Transparent);
            }

            System.Drawing.Color color = System.Drawing.Color.FromArgb(127, background);
            // At radius 2 the diagonal pixel (1,1) of each corner, cleared above, is overwritten
            // with the half-alpha background.
            if (radius == 2)
            {
                bitmap.SetPixel(1, 1, color);
                bitmap.SetPixel(bitmap.Width - 2, 1, color);
                bitmap.SetPixel(1, bitmap.Height - 2, color);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 2, color);
            }
            else if (radius == 3)
            {
                bitmap.SetPixel(2, 2, color);
                bitmap.SetPixel(1, 4, color);
                bitmap.SetPixel(4, 1, color);

                bitmap.SetPixel(bitmap.Width - 3, 2, color);
                bitmap.SetPixel(bitmap.Width - 2, 4, color);
                bitmap.SetPixel(bitmap.Width - 5, 1, color);

                bitmap.SetPixel(2, bitmap.Height - 3, color);
                bitmap.SetPixel(1, bitmap.Height - 5, color);
                bitmap.SetPixel(4, bitmap.Height - 2, color);

                bitmap.SetPixel(bitmap.Width - 3, bitmap.Height - 3, color);
                bitmap.SetPixel(bitmap.Width - 2, bitmap.Height - 5, color);
                bitmap.SetPixel(bitmap.Width - 5, bitmap.Height - 2, color);
            }
        }

        /// <summary>
        /// Gets a GDI+ bitmap of the desired text.
        /// Note: This method is not thread safe since it calls Graphics.FromHwnd.
        /// </summary>
        protected internal static Bitmap GetTextOutlinedImage(string text, Font font, System.Drawing.Color color, System.Drawing.Color outlineColor, RotateFlipType rotateFlip, float thickness)
        {
            // The text is measured with a Graphics for a null window handle, so this static method
            // needs no control. The bitmap grows by thickness in width and height for the outline
            // passes. A new Bitmap's default format is 32bpp ARGB, so everything outside the
            // strokes stays transparent.
            Bitmap bmp = null;
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                SizeF size = gr.MeasureString(text, font);
                if (size.IsEmpty)
                    size = new SizeF(1, 1);

                bmp = new Bitmap((int)Math.Ceiling(size.Width + thickness), (int)Math.Ceiling(size.Height + thickness));
                using (System.Drawing.Graphics gr2 = System.Drawing.Graphics.FromImage(bmp))
                {
                    gr2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gr2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    gr2.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                    DrawOutlinedString(text, font, color, outlineColor, thickness, gr2, 0, 0);
                }
            }

            bmp.RotateFlip(rotateFlip);

            return bmp;
        }

        /// <summary>Disegna su un bitmap un testo con contorno mediante l'ausilio di un contesto grafico</summary> 
        internal static void DrawOutlinedString(string text, System.Drawing.Font font, System.Drawing.Color color, System.Drawing.Color outlineColor, float thickness, System.Drawing.Graphics graphics, float x, float y)
        {
            // The outline is the text stamped nine times in the outline color on a 3x3 grid with
            // steps of thickness, then once in the text color at the grid's center. For example,
            // thickness 1.5 stamps at offsets 0, 1.5 and 3 on each axis and puts the fill at
            // (x+1.5, y+1.5). The outline therefore reaches thickness beyond the glyphs on every
            // side.
            using (System.Drawing.SolidBrush borderBrush = new System.Drawing.SolidBrush(outlineColor))
            using (System.Drawing.SolidBrush foreBrush = new System.Drawing.SolidBrush(color))
            {

                // Outline.
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        graphics.DrawString(text, font, borderBrush, x + j * thickness, y + k * thickness);

                // Draw text on Graphics object. 
                graphics.DrawString(text, font, foreBrush, x + thickness, y + thickness);
            }
        }

        #endregion

        /// <summary>
        /// Counts the entries in the Document's fontDefs dictionary.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int AllocatedCharDefs
        {
            get { return Document.fontDefs.Count; }
        }

        #region Fonts

        /// <summary>
        /// TrueType glyph data is built with the render context and the font style. The SHX path
        /// below takes the text style instead and no context.
        /// </summary>
        internal static void AddTrueTypeText(string text, RenderContextBase context, string fontFamilyName, fontStyle style, FontData fontData)
        {
            fontData.Add(text, context, fontFamilyName, style);
        }

        /// <summary>
        /// Forwards to FontData.AddSHX with the text style.
        /// </summary>
        internal static void AddShxText(string text, string fontFamilyName, FontData fontData, TextStyle style)
        {
            fontData.AddSHX(text, fontFamilyName, style);
        }

        internal void ApplyFontSize(System.Drawing.Font font, double size)
        {
        }            

        /// <summary>
        /// Splits the string into tokens and adds them to the font definitions of the text style.
        /// </summary>
        /// <param name="text">The string.</param>
        /// <param name="context">The render context.</param>
        /// <param name="style">The style.</param>
        /// <param name="fontDefs">The font definitions.</param>
        /// <param name="tokenize">Tokenize strings.</param>
        /// <param name="tokens">Returns the tokens of the string.</param>
        internal static void LoadTextFonts(string text, RenderContextBase context, TextStyle style, FontDataDictionary fontDefs, bool tokenize, out string[] tokens)
        {
            // Null or empty text yields an empty token array and leaves both fontDefs and style
            // untouched.
            if (string.IsNullOrEmpty(text))
            {
                tokens = System.Array.Empty<string>();
                return;
            }

            // The SHX check is read before the family name is defaulted.
            bool isShx = style.IsSHX();
            // A missing family name falls back to the system default font, and that name is
            // written back into style, so the caller's style changes too.
            if (string.IsNullOrEmpty(style.FontFamilyName))
                style.FontFamilyName = System.Drawing.SystemFonts.DefaultFont.FontFamily.Name;
            string ffname = style.FontFamilyName;

            // TryAdd keeps any FontData already stored under the family name, so all styles naming
            // the same family share one entry, which is then fetched by key.
            fontDefs.TryAdd(ffname, new FontData());
            FontData ff = fontDefs[ffname];

            // tokenize is passed on to Text.GetTokens. Each token is then added in turn through
            // the SHX or TrueType path chosen above.
            tokens = devDept.Eyeshot.Entities.Text.GetTokens(text, tokenize);

            if (isShx)
            {
                for (int j = 0; j < tokens.Length; j++)
                    AddShxText(tokens[j], ffname, ff, style);
            }
            else
            {
                for (int k = 0; k < tokens.Length; k++)
                    AddTrueTypeText(tokens[k], context, ffname, style.Style, ff);
            }
        }
        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsOpenRootLevel
        {
            // True only when openBlockStack holds exactly one entry; an empty stack gives false.
            get { return openBlockStack.Count == 1; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public BlockReference CurrentBlockReference
        {
            get
            {
                // Returns null when no block is open, when no block reference data is stacked, or
                // while IsBlockEditing is true. Otherwise it returns the reference at the top of
                // GetCurrentBlockReferencesData.
                if (openBlockStack.Count > 0 && GetCurrentBlockReferencesData().Count > 0 && !IsBlockEditing)
                    return GetCurrentBlockReferencesData().Peek().BlockReference;
                return null;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Block CurrentBlock
        {
            get
            {
                // Falls back to OpenBlock whenever CurrentBlockReference is null, including during
                // block editing. Otherwise the block is looked up in Blocks by the reference's
                // BlockName.
                if (CurrentBlockReference == null)
                    return OpenBlock;
                return Blocks[CurrentBlockReference.BlockName];
            }
        }
    }
}
