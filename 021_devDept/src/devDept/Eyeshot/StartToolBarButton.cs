/*
 * Defines a toolbar button flagged as the start command, with a default name and tooltip looked up
 * through StringResolver, an icon drawn to match the active viewport background, and a check for
 * whether any property differs from its defaults.
 */
using devDept.Eyeshot.Converters;
using devDept.Graphics;
using System.ComponentModel;

namespace devDept.Eyeshot
{
    [TypeConverter(typeof(DefaultToolBarButtonConverter<StartToolBarButton>))]
    public sealed class StartToolBarButton : DefaultToolBarButton
    {
        public StartToolBarButton() : this(StartToolBarButton.defaultToolTipText, StartToolBarButton.defaultStyleMode, StartToolBarButton.defaultVisible, StartToolBarButton.defaultEnabled) { }

        /// <summary>
        /// Overriding the dependency property metadata makes the looked-up name and tooltip the
        /// defaults for this type only, before any instance is built.
        /// </summary>
        static StartToolBarButton()
        {
            NameProperty.OverrideMetadata(typeof(StartToolBarButton), new System.Windows.FrameworkPropertyMetadata(StartToolBarButton.defaultName));
            ToolTipTextProperty.OverrideMetadata(typeof(StartToolBarButton), new System.Windows.FrameworkPropertyMetadata(StartToolBarButton.defaultToolTipText));
        }

        #region Constructors

        /// <summary>
        /// Provides a default <see cref="ToolBarButton"/> of a start command
        /// </summary>
        public StartToolBarButton(string toolTipText, styleType style, bool visible, bool enabled)
            : base(StartToolBarButton.defaultImage, StartToolBarButton.defaultName, toolTipText, style, visible, enabled)
        {
            isStart = true;
        }
        #endregion

        private static System.Windows.Media.ImageSource defaultImage
        {
            // The default image is null, so HasNonDefaultState treats any assigned image as a
            // change.
            get { return null; }
        }

        private static string defaultName
        {
            get { return StringResolver.Lookup(966193056); }
        }

        private static string defaultToolTipText
        {
            get { return StringResolver.Lookup(965897407); }
        }

        protected override void DrawImage(System.Drawing.Graphics g, Environment environment, int x, int y, int width, int height)
        {
            var viewport = environment.GetActiveViewport();

            bool darkColor = viewport.Background.IsDark;

            // Bright always draws bitmap 31 and Gradient bitmap 32; other themes pick 31 on a dark
            // background and 32 otherwise.
            switch (viewport.Background.ColorTheme)
            {
                case colorThemeType.Bright:
                    DrawImage(g, ImageResources3.GetBitmap31(), x, y, width, height);
                    break;
                case colorThemeType.Gradient:
                    DrawImage(g, ImageResources3.GetBitmap32(), x, y, width, height);
                    break;
                default:
                    if (darkColor)
                        DrawImage(g, ImageResources3.GetBitmap31(), x, y, width, height);
                    else
                        DrawImage(g, ImageResources3.GetBitmap32(), x, y, width, height);
                    break;
            }
        }

        /// <summary>
        /// Returns true at the first of image, name, tooltip, style, visibility or enabled state
        /// that differs from its default; for example a button whose only change is Visible set to
        /// false returns true at that check, and one left as constructed returns false.
        /// </summary>
        internal bool HasNonDefaultState()
        {
            if (Image != defaultImage)
                return true;

            if (Name != defaultName)
                return true;

            if (ToolTipText != defaultToolTipText)
                return true;

            if (StyleMode != defaultStyleMode)
                return true;

            if (Visible != defaultVisible)
                return true;

            if (Enabled != defaultEnabled)
                return true;

            return false;
        }
    }
}
