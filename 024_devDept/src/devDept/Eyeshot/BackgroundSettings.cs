using System;
using System.Drawing;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The background of a viewport: a solid color, a two or three color gradient from bottom to
    /// top, or an image, and the color theme overlay icons follow.
    /// </summary>
    public class BackgroundSettings
    {
        /// <summary>
        /// When false, changing a background raises no event (set while backgrounds are changed in bulk).
        /// </summary>
        public static bool RaiseEventEnabled = true;

        public BackgroundSettings()
            : this(backgroundStyleType.LinearGradient, Color.FromArgb(163, 163, 163), Color.FromArgb(210, 210, 210), Color.FromArgb(237, 237, 237), 0.75, null, colorThemeType.Auto, 0.33)
        {
        }

        public BackgroundSettings(backgroundStyleType styleMode, Color bottomColor, Color intermediateColor, Color topColor, double intermediateColorPosition, Image image, colorThemeType colorTheme, double colorThemeTransparency)
        {
            StyleMode = styleMode;
            BottomColor = bottomColor;
            IntermediateColor = intermediateColor;
            TopColor = topColor;
            IntermediateColorPosition = intermediateColorPosition;
            Image = image;
            ColorTheme = colorTheme;
            ColorThemeTransparency = colorThemeTransparency;
        }

        public backgroundStyleType StyleMode { get; set; }

        /// <summary>Color of a solid background, or the bottom of a gradient.</summary>
        public Color BottomColor { get; set; }

        /// <summary>Middle color of a cubic gradient.</summary>
        public Color IntermediateColor { get; set; }

        public Color TopColor { get; set; }

        /// <summary>Height of the intermediate color, from 0 (bottom) to 1 (top).</summary>
        public double IntermediateColorPosition { get; set; }

        public Image Image { get; set; }

        public colorThemeType ColorTheme { get; set; }

        public double ColorThemeTransparency { get; set; }

        /// <summary>
        /// Whether the background is dark on average: its mean brightness (of the colors shown) is
        /// below one half.
        /// </summary>
        public bool IsDark
        {
            get
            {
                float brightness;
                switch (StyleMode)
                {
                    case backgroundStyleType.LinearGradient:
                        brightness = (BottomColor.GetBrightness() + TopColor.GetBrightness()) / 2;
                        break;
                    case backgroundStyleType.CubicGradient:
                        brightness = (BottomColor.GetBrightness() + IntermediateColor.GetBrightness() + TopColor.GetBrightness()) / 3;
                        break;
                    default:
                        brightness = BottomColor.GetBrightness();
                        break;
                }
                return brightness < 0.5f;
            }
        }

        /// <summary>Black on a light background, white on a dark one.</summary>
        public Color GetContrastColor()
        {
            return IsDark ? Color.White : Color.Black;
        }

        /// <summary>The opposite of <see cref="GetContrastColor"/>: white on a light background, black on a dark one.</summary>
        public Color GetContrastColorInverted()
        {
            return IsDark ? Color.Black : Color.White;
        }

        /// <summary>
        /// Scale that makes the image cover a viewport of the given size, keeping its aspect; gives
        /// the image size it is scaled from.
        /// </summary>
        public float GetImageScale(int viewportWidth, int viewportHeight, out float imageWidth, out float imageHeight)
        {
            if (Image == null)
            {
                imageWidth = viewportWidth;
                imageHeight = viewportHeight;
                return 1;
            }
            imageWidth = Image.Width;
            imageHeight = Image.Height;
            return Math.Max(viewportWidth / imageWidth, viewportHeight / imageHeight);
        }
    }
}
