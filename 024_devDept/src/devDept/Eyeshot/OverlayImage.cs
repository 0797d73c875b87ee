using System.Drawing;
using System.Drawing.Drawing2D;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Images drawn over the scene in pixel coordinates: the rotation center mark, and a bitmap at
    /// a pixel position.
    /// </summary>
    internal static class OverlayImage
    {
        private const int RotationCenterSize = 24;

        /// <summary>
        /// Makes the rotation center mark: a dark ring with a light rim and a dot in the middle,
        /// on a transparent square.
        /// </summary>
        internal static Bitmap Create()
        {
            Bitmap bmp = new Bitmap(RotationCenterSize, RotationCenterSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen rim = new Pen(Color.White, 4))
                    g.DrawEllipse(rim, 4, 4, RotationCenterSize - 9, RotationCenterSize - 9);
                using (Pen ring = new Pen(Color.Black, 2))
                    g.DrawEllipse(ring, 4, 4, RotationCenterSize - 9, RotationCenterSize - 9);
                g.FillEllipse(Brushes.Black, RotationCenterSize / 2 - 2, RotationCenterSize / 2 - 2, 4, 4);
            }
            return bmp;
        }

        /// <summary>
        /// Draws <paramref name="bitmap"/> with its lower left corner at (<paramref name="x"/>,
        /// <paramref name="y"/>) of the current pixel projection, its top row up.
        /// </summary>
        internal static void DrawBitmap(RenderContextBase renderContext, Image bitmap, float x, float y)
        {
            using (TextureBase texture = renderContext.CreateTexture2D(bitmap, textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, false, true, true, true))
            {
                renderContext.PushShader();
                renderContext.PushBlendState();
                renderContext.SetState(blendStateType.Blend);
                renderContext.SetShader(shaderType.Texture2DNoLights);
                renderContext.DrawQuadWithTextures(texture, new float[] { 0, 0, 1, 0, 1, 1, 0, 1 }, 255, new RectangleF(x, y, bitmap.Width, bitmap.Height));
                renderContext.PopBlendState();
                renderContext.PopShader();
            }
        }

        /// <summary>
        /// Draws <paramref name="text"/> with its lower left corner at (<paramref name="x"/>,
        /// <paramref name="y"/>) of the current pixel projection.
        /// </summary>
        internal static void DrawText(RenderContextBase renderContext, string text, Font font, Color color, float scale, float x, float y)
        {
            if (string.IsNullOrEmpty(text) || font == null)
                return;

            using (Font f = new Font(font.FontFamily, font.Size * scale, font.Style, font.Unit))
            {
                Size size;
                using (Bitmap probe = new Bitmap(1, 1))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(probe))
                    size = Size.Ceiling(g.MeasureString(text, f));

                using (Bitmap bmp = new Bitmap(System.Math.Max(size.Width, 1), System.Math.Max(size.Height, 1)))
                {
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                    using (Brush brush = new SolidBrush(color))
                    {
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        g.DrawString(text, f, brush, 0, 0);
                    }
                    DrawBitmap(renderContext, bmp, x, y);
                }
            }
        }

        /// <summary>
        /// The screen direction, in pixels per unit, of the world direction <paramref name="v"/>
        /// turned by the camera (the upper 3x3 of its model view matrix).
        /// </summary>
        internal static Vector3D ToEye(Camera camera, Vector3D v)
        {
            double[] m = camera.ModelViewMatrix;
            return new Vector3D(m[0] * v.X + m[4] * v.Y + m[8] * v.Z, m[1] * v.X + m[5] * v.Y + m[9] * v.Z, m[2] * v.X + m[6] * v.Y + m[10] * v.Z);
        }

        /// <summary>
        /// The center, in viewport pixels from the lower left, of an icon of <paramref name="size"/>
        /// pixels placed at <paramref name="position"/>.
        /// </summary>
        internal static PointF CornerCenter(Viewport viewport, coordinateSystemPositionType position, float size)
        {
            float half = size / 2f + 8;
            float w = viewport.Size.Width, h = viewport.Size.Height;
            switch (position)
            {
                case coordinateSystemPositionType.TopLeft: return new PointF(half, h - half);
                case coordinateSystemPositionType.TopRight: return new PointF(w - half, h - half);
                case coordinateSystemPositionType.BottomLeft: return new PointF(half, half);
                default: return new PointF(w - half, half);
            }
        }
    }

    /// <summary>
    /// The rectangle drawn over the viewport while a box selection is dragged.
    /// </summary>
    public class SelectionMarquee
    {
        /// <summary>Gets or sets whether the marquee is drawn.</summary>
        public bool Visible { get; set; }

        /// <summary>Gets or sets the dragged rectangle, in viewport pixels from the lower left.</summary>
        public RectangleF Bounds { get; set; }

        /// <summary>Gets or sets the color of the outline.</summary>
        public Color Color { get; set; } = Color.White;

        internal void Draw(Control.Workspace.DrawSceneParams data)
        {
            RenderContextBase renderContext = data.RenderContext;
            RectangleF r = Bounds;

            renderContext.PushMatrices();
            ((Viewport)data.Viewport).SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(shaderType.NoLights);
            renderContext.SetColorWireframe(Color);
            renderContext.DrawLineLoop(new[] { new Point3D(r.Left, r.Top, 0), new Point3D(r.Right, r.Top, 0), new Point3D(r.Right, r.Bottom, 0), new Point3D(r.Left, r.Bottom, 0) });
            renderContext.PopMatrices();
        }
    }

    /// <summary>
    /// The wheel turning at the center of the viewport while the camera animates.
    /// </summary>
    internal class CameraAnimationWheelIcon
    {
        private const int Spokes = 12;

        /// <summary>Gets or sets whether the wheel is drawn.</summary>
        internal bool Visible { get; set; }

        /// <summary>Gets or sets the spoke drawn brightest, advanced at each draw.</summary>
        internal int Step { get; set; }

        /// <summary>
        /// Draws the spokes in the 2D projection of the viewport, fading behind the brightest one.
        /// </summary>
        internal void DrawInternal(Control.Workspace.DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;
            RenderContextBase renderContext = data.RenderContext;
            float cx = viewport.Size.Width / 2f, cy = viewport.Size.Height / 2f;
            double inner = 8 * data.DrawScale, outer = 16 * data.DrawScale;
            Color color = viewport.Background != null ? viewport.Background.GetContrastColor() : Color.Black;

            renderContext.SetShader(shaderType.NoLights);
            for (int i = 0; i < Spokes; i++)
            {
                double a = 2 * System.Math.PI * i / Spokes;
                int age = (Step - i + Spokes) % Spokes;
                renderContext.SetColorWireframe(Color.FromArgb(255 - age * 200 / Spokes, color));
                renderContext.DrawLines(new[] { new Point3D(cx + inner * System.Math.Cos(a), cy + inner * System.Math.Sin(a), 0), new Point3D(cx + outer * System.Math.Cos(a), cy + outer * System.Math.Sin(a), 0) });
            }
            Step = (Step + 1) % Spokes;
        }
    }
}
