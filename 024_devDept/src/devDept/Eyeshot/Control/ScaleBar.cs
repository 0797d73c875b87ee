using System;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Control.Converters;
using devDept.Graphics;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// A bar drawn at the bottom left corner of a viewport showing how long a round world distance
    /// (1, 2 or 5 times a power of ten) is on screen at the camera target, with that length written
    /// above it.
    /// </summary>
    [TypeConverter(typeof(ScaleBarConverter))]
    public class ScaleBar
    {
        /// <summary>
        /// How the bar is filled.
        /// </summary>
        public enum styleType
        {
            /// <summary>
            /// Four segments alternating the two background colors.
            /// </summary>
            Segmented,

            /// <summary>
            /// One block in the first background color, framed in the second.
            /// </summary>
            Solid
        }

        private const int TargetLength = 150, BarHeight = 8, Margin = 16;

        private TextureBase textTexture;
        private string textTextureText;

        public ScaleBar() : this(false, Color.White, Color.Black, Color.Black, "{0:0.###}", false, styleType.Segmented)
        {
        }

        public ScaleBar(bool visible, Color backgroundColor1, Color backgroundColor2, Color textColor, string formatString, bool lighting, styleType styleMode)
        {
            Visible = visible;
            BackgroundColor1 = backgroundColor1;
            BackgroundColor2 = backgroundColor2;
            TextColor = textColor;
            FormatString = formatString;
            Lighting = lighting;
            StyleMode = styleMode;
        }

        /// <summary>
        /// Gets a scale bar with the default settings.
        /// </summary>
        public static ScaleBar GetDefaultScaleBar()
        {
            return new ScaleBar();
        }

        /// <summary>
        /// Gets the viewport the scale bar belongs to.
        /// </summary>
        [Browsable(false)]
        public Viewport Owner { get; internal set; }

        public bool Visible { get; set; }

        public Color BackgroundColor1 { get; set; }

        public Color BackgroundColor2 { get; set; }

        public Color TextColor { get; set; }

        /// <summary>
        /// Gets or sets the format of the length written on the bar.
        /// </summary>
        public string FormatString { get; set; }

        public bool Lighting { get; set; }

        public styleType StyleMode { get; set; }

        /// <summary>
        /// Gets the round world length closest below the one that spans <paramref name="targetPixels"/>
        /// pixels, given the world size of one pixel.
        /// </summary>
        internal static double GetRoundLength(double unitsPerPixel, double targetPixels)
        {
            double wanted = unitsPerPixel * targetPixels;
            double power = Math.Pow(10, Math.Floor(Math.Log10(wanted)));
            double mantissa = wanted / power;

            return (mantissa >= 5 ? 5 : mantissa >= 2 ? 2 : 1) * power;
        }

        /// <summary>
        /// Draws the scale bar on its viewport.
        /// </summary>
        internal void Draw(Workspace.DrawSceneParams myParams)
        {
            Viewport viewport = myParams.Viewport;
            RenderContextBase renderContext = myParams.RenderContext;
            double unitsPerPixel = viewport.GetWorldSizeOfPixel();

            if (renderContext == null || !(unitsPerPixel > 0) || double.IsInfinity(unitsPerPixel))
                return;

            double length = GetRoundLength(unitsPerPixel, TargetLength);
            float width = (float)(length / unitsPerPixel);

            viewport.SetPixelProjection(0, 1);
            renderContext.PushShader();
            renderContext.SetShader(Lighting ? shaderType.PhongNoEffects : shaderType.NoLights);

            if (StyleMode == styleType.Segmented)
            {
                for (int i = 0; i < 4; i++)
                {
                    renderContext.SetColorWireframe(i % 2 == 0 ? BackgroundColor1 : BackgroundColor2);
                    renderContext.DrawQuad(new RectangleF(Margin + i * width / 4, Margin, width / 4, BarHeight));
                }
            }
            else
            {
                renderContext.SetColorWireframe(BackgroundColor1);
                renderContext.DrawQuad(new RectangleF(Margin, Margin, width, BarHeight));
            }

            renderContext.SetColorWireframe(BackgroundColor2);
            renderContext.DrawLineLoop(new[] { new Geometry.Point3D(Margin, Margin, 0), new Geometry.Point3D(Margin + width, Margin, 0), new Geometry.Point3D(Margin + width, Margin + BarHeight, 0), new Geometry.Point3D(Margin, Margin + BarHeight, 0) });

            DrawText(renderContext, string.Format(FormatString ?? "{0}", length), Margin, Margin + BarHeight + 2);

            renderContext.PopShader();
        }

        private void DrawText(RenderContextBase renderContext, string text, float x, float y)
        {
            if (textTexture == null || textTextureText != text)
            {
                textTexture?.Dispose();

                using (Font font = new Font(FontFamily.GenericSansSerif, 9))
                {
                    Size size = System.Windows.Forms.TextRenderer.MeasureText(text, font);
                    using (Bitmap bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height)))
                    {
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                        using (SolidBrush brush = new SolidBrush(TextColor))
                            g.DrawString(text, font, brush, 0, 0);

                        // Texture rows go bottom up, bitmap rows top down.
                        bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
                        textTexture = renderContext.CreateTexture2D(bitmap);
                    }
                }

                textTextureText = text;
            }

            renderContext.SetShader(shaderType.Texture2DNoLights);
            renderContext.DrawQuadWithTextures(textTexture, new float[] { 0, 0, 1, 0, 1, 1, 0, 1 }, 255, new RectangleF(x, y, textTexture.BitmapSize.Width, textTexture.BitmapSize.Height));
        }
    }
}
