/*
 * A toolbar button with no image source of its own: its icon is painted from one of two bitmaps
 * chosen by the active viewport's background. The parameterless constructor passes the default
 * tooltip, style, visibility and enabled state to the four-argument constructor. That constructor
 * passes a null image and the resolved default name to the base. The static constructor registers
 * the same name and tooltip defaults as property metadata, and IsCustomized compares the current
 * settings against these defaults.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using devDept.Eyeshot.Converters;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    [TypeConverter(typeof(DefaultToolBarButtonConverter<PreviousToolBarButton>))]
    public sealed class PreviousToolBarButton : DefaultToolBarButton
    {
        #region Constructors

        /// <summary>
        ///  Initializes a new instance of the PreviousToolBarButton class with default settings.
        /// </summary>
        public PreviousToolBarButton() : this(toolTipText: DefaultToolTipText, style: DefaultToolBarButton.DefaultStyle, visible: DefaultToolBarButton.DefaultVisibility, enabled: DefaultToolBarButton.DefaultEnabled)
        {

        }

        /// <summary>
        /// Overriding the metadata for this type only gives bindings and styles the resolved name
        /// and tooltip as defaults, leaving other button types' defaults unchanged.
        /// </summary>
        static PreviousToolBarButton()
        {
            // For Binding and Styles
            NameProperty.OverrideMetadata(typeof(PreviousToolBarButton), new FrameworkPropertyMetadata(DefaultName));
            ToolTipTextProperty.OverrideMetadata(typeof(PreviousToolBarButton), new FrameworkPropertyMetadata(DefaultToolTipText));
        }

        /// <summary>
        /// Initializes a new instance of the PreviousToolBarButton class with custom settings.
        /// </summary>
        /// <param name="toolTipText">ToolBarButton title. It is displayed as a tooltip on mouse over.</param>
        /// <param name="style">ToolBarButton visualization mode.</param>
        /// <param name="visible">Specifies if the control must be visible.</param>
        /// <param name="enabled">Specifies if the control must be enabled.</param>
        public PreviousToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(imageSource: DefaultValue, name: DefaultName, toolTipText: toolTipText, style: style, visible: visible, enabled: enabled)
        {
            // Both public constructors reach this line, since the parameterless one chains here.
            isEmpty = true;
        }

        #endregion

        /// <summary>
        /// The base constructor receives this null image, and IsCustomized compares Image against
        /// the same null.
        /// </summary>
        static ImageSource DefaultValue
        {
            get
            {
                return null;
            }
        }

        private static string DefaultName
        {
            get { return StringResolver.Lookup(965891742); }
        }

        private static string DefaultToolTipText
        {
            get { return StringResolver.Lookup(965891693); }
        }

        /// <summary>
        /// Themed_Dark always uses Bitmap10 and Themed_Light uses Bitmap11. Flat and any unlisted
        /// theme fall back to the background's darkness; for example, Flat on a dark background
        /// draws Bitmap10.
        /// </summary>
        override protected void DrawImage(System.Drawing.Graphics g, Environment environment, int x, int y, int width, int height)
        {
            Viewport vp = environment.GetActiveViewport();

            // This is read before the switch, but only the Flat/default branch uses it.
            bool isBackgroundDark = vp.Background.IsDark;

            switch (vp.Background.ColorTheme)
            {
                case colorThemeType.Themed_Dark:
                    DrawImage(g, ImageResources3.GetBitmap10(), x, y, width, height);
                    break;

                case colorThemeType.Themed_Light:
                    DrawImage(g, ImageResources3.GetBitmap11(), x, y, width, height);
                    break;

                case colorThemeType.Flat:
                default:
                    if (isBackgroundDark)
                        DrawImage(g, ImageResources3.GetBitmap10(), x, y, width, height);
                    else
                        DrawImage(g, ImageResources3.GetBitmap11(), x, y, width, height);
                    break;
            }
        }

        /// <summary>
        /// Returns true as soon as any of the six settings differs from its default; for example,
        /// changing only Visible returns true. The strings are compared by value, and the resolved
        /// defaults are looked up again on every call.
        /// </summary>
        internal bool IsCustomized()
        {
            if (Image != DefaultValue ||
                Name != DefaultName ||
                ToolTipText != DefaultToolTipText ||
                StyleMode != DefaultStyle ||
                Visible != DefaultVisibility ||
                Enabled != DefaultEnabled)
                return true;

            return false;
        }
    }
}
