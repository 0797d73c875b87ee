using devDept.Graphics;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Sealed, so the drawing and default values here cannot be overridden further.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(Converters.DefaultToolBarButtonConverter<StartToolBarButton>))]
    public sealed class StartToolBarButton : DefaultToolBarButton
    {



        /// <summary>

        /// Initilizes a new instance of ToolBarButton class.

        /// </summary>

        public StartToolBarButton() : this(DefaultToolTipText(), DefaultStyle(), true, true) { }



        /// <summary>

        /// Initilizes a new instance of ToolBarButton class.

        /// </summary>

        /// <param name="toolTipText">Text displayed when the mouse hovers over the button.</param>

        /// <param name="style">Stile of the toolbar button.</param>

        /// <param name="visible">Specifies whether the toolbar button is displayed in the viewport.</param>

        /// <param name="enabled">Specifies whether the mouse can interact with the toolbar button.</param>

        public StartToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(DefaultImage(), DefaultName(), toolTipText, style, visible, enabled) { }



        #region Properties


        /// <summary>
        /// No built-in image: the icon is drawn in DrawImage instead, and keeping this null is what
        /// makes an unchanged button report default values.
        /// </summary>
        private static System.Drawing.Image DefaultImage()
        {
            return null;
        }


        private static string DefaultName()
        {
            return global::StringTable.lha(873982348);
        }


        private static string DefaultToolTipText()
        {
            return global::StringTable.lha(873817242);
        }


        private static styleType DefaultStyle()
        {
            return styleType.PushButton;
        }


        internal override bool IsSelectable()
        {
            return true;
        }


        internal override bool IsFocusable()
        {
            return true;
        }


        internal bool HasNonDefaultValues()
        {
            // Reports true when any setting differs from what the default constructor gives, so a
            // button left at its defaults counts as unchanged. The image is compared by reference
            // against null, so any assigned image counts as a change.
            return (object)this.Image != (object)DefaultImage() || this.Name != DefaultName() || this.ToolTipText != DefaultToolTipText() || this.StyleMode != DefaultStyle() || this.Visible != true || this.Enabled != true;
        }


        #endregion Properties



        #region Methods


        /// <summary>

        /// Sub-classes can override this function to draw a custom button image.

        /// </summary>

        /// <param name="g">Grpahics where to draw.</param>

        /// <param name="workspace">Current workspace.</param>

        /// <param name="x">X position of button image.</param>

        /// <param name="y">Y position of button image.</param>

        /// <param name="width">Width of button image.</param>

        /// <param name="height">Height of button image.</param>

        protected override void DrawImage(System.Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
        {

            // The icon follows the active viewport, so the same button can change color as the
            // active viewport changes.
            Viewport vp = workspace.GetActiveViewport();

            bool isDark = vp.Background.IsDark;

            // An explicit Dark or Light theme takes priority over the IsDark flag read above.
            switch (vp.Background.ColorTheme)
            {
                case colorThemeType.Dark:
                    DrawImage(g, Properties.Resources.Start_HomeScreen_LightGray_39x39, x, y, width, height);
                    break;
                case colorThemeType.Light:
                    DrawImage(g, Properties.Resources.Start_HomeScreen_Blue_39x39, x, y, width, height);
                    break;

                // Fallback for a theme that names no icon color: the background's own darkness
                // decides, so a dark background still gets the light gray icon and a light one the
                // blue icon.
                default: // color theme does not specify color
                    if (isDark)
                    DrawImage(g, Properties.Resources.Start_HomeScreen_LightGray_39x39, x, y, width, height);
                    else
                    DrawImage(g, Properties.Resources.Start_HomeScreen_Blue_39x39, x, y, width, height);
                    break;
            }
        }

        #endregion Methods
    }
}
