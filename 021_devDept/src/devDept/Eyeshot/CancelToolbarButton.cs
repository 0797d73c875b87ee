using System.ComponentModel;
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows;
using devDept.Graphics;
using devDept.Eyeshot.Converters;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Represents a cancel button for the standard Eyeshot toolbar.
    /// </summary>
    [TypeConverter(typeof(DefaultToolBarButtonConverter<CancelToolBarButton>))]
    public sealed class CancelToolBarButton : DefaultToolBarButton
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelToolBarButton"/> class.
        /// </summary>
        public CancelToolBarButton() : this(DefaultToolTipText, DefaultToolBarButton.GetDefaultStyleMode(), DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="CancelToolBarButton"/> class.
		/// </summary>
		/// <param name="toolTipText">The tooltip text.</param>
		/// <param name="style">The style.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="enabled">if set to <c>true</c> [enabled].</param>
		public CancelToolBarButton(string toolTipText, ToolBarButton.styleType style, bool visible, bool enabled)
        : base(DefaultImage, DefaultName, toolTipText, style, visible, enabled)
        {
            // Set on every construction path, since the parameterless constructor chains to this
            // one.
            IgnoreToolBarButton = true;
        }

        static CancelToolBarButton()
        {
            // Overriding the metadata makes the dependency-property defaults equal DefaultName and
            // DefaultToolTipText, the same values HasNonDefaultValues compares against.
            NameProperty.OverrideMetadata(typeof(CancelToolBarButton), new FrameworkPropertyMetadata(DefaultName));
            ToolTipTextProperty.OverrideMetadata(typeof(CancelToolBarButton), new FrameworkPropertyMetadata(DefaultToolTipText));
        }

        #endregion

        #region Methods
        
        #region Properties

        /// <summary>
        /// No image is passed to the base; the icon is drawn in DrawImage from the viewport
        /// background instead.
        /// </summary>
        private static ImageSource DefaultImage => null;

        private static string DefaultName => "Cancel";

        private static string DefaultToolTipText => "Cancel";

        #endregion Properties

        /// <summary>
        /// Draws the button image, choosing the icon that suits the viewport background.
        /// </summary>
        protected override void DrawImage(System.Drawing.Graphics g, Environment environment, int x, int y, int width, int height)
        {
	        var vp = environment.GetActiveViewport();
			var backgroundDark = vp.Background.IsDark;

            // An explicit Light or Dark theme decides the bitmap; any other theme falls back on
            // whether the background colour itself is dark.
            switch (vp.Background.ColorTheme)
            {
                case colorThemeType.Light: DrawImage(g, ImageResources3.GetBitmap01(), x, y, width, height); break;
                case colorThemeType.Dark: DrawImage(g, ImageResources3.GetBitmap02(), x, y, width, height); break;
                default:
                    if (backgroundDark)
                        DrawImage(g, ImageResources3.GetBitmap02(), x, y, width, height);
                    else
                        DrawImage(g, ImageResources3.GetBitmap01(), x, y, width, height);
                    break;
            }
		}
        
		/// <summary>
		/// True if any property differs from what the parameterless constructor sets. For example,
		/// changing only the tooltip text makes this true. Image is compared by reference.
		/// </summary>
		internal bool HasNonDefaultValues()
        {
            return (
                Image != DefaultImage ||
                Name != DefaultName ||
                ToolTipText != DefaultToolTipText ||
                StyleMode != DefaultToolBarButton.GetDefaultStyleMode() ||
                Visible != DefaultToolBarButton.GetDefaultVisible() ||
                Enabled != DefaultToolBarButton.GetDefaultEnabled());
        }

        #endregion
    }

}
