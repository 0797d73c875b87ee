/*
 * Defines a push-style toolbar button that reports itself as a navigation button, takes its name
 * and tooltip from resource strings, has no default image, and draws one of two bitmaps chosen
 * from the active viewport's background. Constructors pass the type's defaults to the base class.
 * The static constructor makes those same defaults the dependency-property defaults for this type.
 * HasChangedFromDefaults compares the current values against them.
 */
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot.Control
{
    [TypeConverter(typeof(DefaultToolBarButtonConverter<PreviousToolBarButton>))]
    public sealed class PreviousToolBarButton : DefaultToolBarButton
    {
        /// <summary>
        /// Delegates to the four-argument constructor with every default, so both constructors
        /// reach the base with the same name and no image.
        /// </summary>
        public PreviousToolBarButton() : this(defaultToolTipText, defaultStyleMode, DefaultToolBarButton.Defaults.visible, DefaultToolBarButton.Defaults.enabled) { }

        static PreviousToolBarButton()
        {
            // Overriding metadata changes the Name and ToolTipText defaults for this type only,
            // leaving other buttons untouched.
            NameProperty.OverrideMetadata(typeof(PreviousToolBarButton), new FrameworkPropertyMetadata(defaultName));
            ToolTipTextProperty.OverrideMetadata(typeof(PreviousToolBarButton), new FrameworkPropertyMetadata(defaultToolTipText));
        }

        public PreviousToolBarButton(string toolTipText, styleType style, bool visible, bool enabled)
            : base(defaultImage, defaultName, toolTipText, style, visible, enabled)
        { }

        /// <summary>
        /// Copy constructor reached only through Clone.
        /// </summary>
        private PreviousToolBarButton(PreviousToolBarButton a) : base(a) { }

        private static ImageSource defaultImage
        {
            get
            {
                // Null is the default image; the visible icon is drawn by DrawImage instead.
                return null;
            }
        }

        private static string defaultName
        {
            get
            {
                return ResourceStrings.GetString(-559602);
            }
        }

        private static string defaultToolTipText
        {
            get
            {
                return ResourceStrings.GetString(-588293);
            }
        }

        private static styleType defaultStyleMode
        {
            get
            {
                return styleType.PushButton;
            }
        }

        internal override bool IsNavigationButton()
        {
            return true;
        }

        public override object Clone()
        {
            return new PreviousToolBarButton(this);
        }

        protected override void DrawImage(System.Drawing.Graphics g, Workspace workspace, int x, int y, int width, int height)
        {
            Viewport vp = workspace.ActiveViewport();
            bool dark = vp.Background.IsDark;
            // WhiteBackground and BlackBackground each fix the bitmap; other themes pick between
            // the same two bitmaps using the IsDark value read before the switch.
            switch (vp.Background.ColorTheme)
            {
                case colorThemeType.WhiteBackground:
                    DrawImage(g, ControlResources.GetBitmap16(), x, y, width, height);
                    break;
                case colorThemeType.BlackBackground:
                    DrawImage(g, ControlResources.GetBitmap17(), x, y, width, height);
                    break;
                default:
                    if (dark)
                        DrawImage(g, ControlResources.GetBitmap16(), x, y, width, height);
                    else
                        DrawImage(g, ControlResources.GetBitmap17(), x, y, width, height);
                    break;
            }
        }

        internal bool HasChangedFromDefaults()
        {
            // Image is compared by reference, so with a null default any assigned image counts as
            // changed; the other properties compare by value.
            return
                (object)Image != (object)defaultImage ||
                Name != defaultName ||
                ToolTipText != defaultToolTipText ||
                StyleMode != defaultStyleMode ||
                Visible != DefaultToolBarButton.Defaults.visible ||
                Enabled != DefaultToolBarButton.Defaults.enabled;
        }
    }
}
