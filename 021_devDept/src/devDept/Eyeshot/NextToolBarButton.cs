/*
 * Defines the toolbar's "Next" button: a DefaultToolBarButton with no image, whose name and
 * tooltip are both "Next", and whose picture is chosen at paint time from one of two bitmaps based
 * on the active viewport's background. The static constructor overrides the WPF
 * dependency-property defaults for Name and ToolTipText so they match Default_name and
 * Default_toolTipText. HasNonDefaultValues checks every setting against those defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Media;

namespace devDept.Eyeshot
{
	#region N e x t T o o l B a r B u t t o n

	[TypeConverter(typeof(devDept.Eyeshot.Converters.DefaultToolBarButtonConverter<NextToolBarButton>))]
	public sealed class NextToolBarButton : DefaultToolBarButton
	{
        #region Constructors

        public NextToolBarButton() : this(Default_toolTipText(), DefaultToolBarButton.Default_style(), DefaultToolBarButton.Default_visible(), DefaultToolBarButton.Default_enabled()) {}

        static NextToolBarButton()
        {
            System.Windows.FrameworkElement.NameProperty.OverrideMetadata(typeof(NextToolBarButton), new System.Windows.FrameworkPropertyMetadata(Default_name()));
            ToolBarButton.ToolTipTextProperty.OverrideMetadata(typeof(NextToolBarButton), new System.Windows.FrameworkPropertyMetadata(Default_toolTipText()));
        }

        public NextToolBarButton(string toolTipText, ToolBarButton.styleType style, bool visible, bool enabled) : base(Default_image(), Default_name(), toolTipText, style, visible, enabled) { tcw = true; }
		
        #endregion
			
        #region Default_*
        private static ImageSource Default_image() { return null; }
        private static string Default_name() 	   { return "Next"; }
        private static string Default_toolTipText(){ return "Next"; }
        #endregion
		
        #region DrawImage
        protected override void DrawImage(System.Drawing.Graphics g, devDept.Eyeshot.Environment environment, int x, int y, int width, int height)
		{
			// GetActiveViewport's result is used without a null check, so an active viewport must
			// exist while the button is drawn.
			Viewport viewport  = environment.GetActiveViewport();
			bool isBackgroundDark				= viewport.Background.IsDark;
			// A forced theme selects a fixed bitmap. Otherwise IsDark decides: a dark background
			// gets the same bitmap as ForceBlackLines, and a light one gets the same bitmap as
			// ForceWhiteLines.
			switch (viewport.Background.ColorTheme)
			{
                case devDept.Graphics.colorThemeType.ForceBlackLines:
				    DrawImage(g, ImageResources3.GetBitmap08(), x, y, width, height);
				    break;
                case devDept.Graphics.colorThemeType.ForceWhiteLines:
				    DrawImage(g, ImageResources3.GetBitmap09(), x, y, width, height);
				    break;
				default:
					if (isBackgroundDark)
						DrawImage(g, ImageResources3.GetBitmap08(), x, y, width, height);
					else
						DrawImage(g, ImageResources3.GetBitmap09(), x, y, width, height);
					break;
			}
		}
        #endregion

        #region HasNonDefaultValues
        /// <summary>
        /// True if any of the six settings differs from its default. Image is compared with null
        /// because Default_image returns null, so any assigned image counts as non-default.
        /// </summary>
        internal bool HasNonDefaultValues()
        {
            return (Image != Default_image() ||
               Name != Default_name() ||
               ToolTipText != Default_toolTipText() ||
               this.StyleMode != DefaultToolBarButton.Default_style() ||
               this.Visible != DefaultToolBarButton.Default_visible() ||
               this.Enabled != DefaultToolBarButton.Default_enabled());
        }
        #endregion
	}
	#endregion
}
