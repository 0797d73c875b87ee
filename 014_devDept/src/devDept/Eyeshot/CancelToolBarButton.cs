/*
 * Defines a toolbar Cancel button that has no image source, a name and tooltip taken from the
 * string table, and a glyph drawn to suit the viewport background. The parameterless constructor
 * passes the default values to the full constructor, and the static constructor registers the same
 * name and tooltip as property metadata defaults. IsModified compares each current property with
 * the same default helpers, so changing a default in one place means changing it everywhere.
 */
using devDept.Eyeshot.Converters;
using devDept.Graphics;

using System;
using System.Windows;
using System.Windows.Media;
using System.Drawing;

#region Cancel Button
namespace devDept.Eyeshot
{
    /// <summary>
    /// Represents a built-in Cancel button for the <see cref="Environment.ToolBar"/>.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<CancelToolBarButton>))]
    public sealed class CancelToolBarButton : DefaultToolBarButton
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CancelToolBarButton() : this(defaultToolTipText(), DefaultStyleMode(), DefaultVisible(), DefaultEnabled()) { }

        static CancelToolBarButton()
        {
            // Overriding the metadata makes the property defaults for this type equal the values
            // the constructor passes.
            NameProperty.OverrideMetadata(typeof(CancelToolBarButton), new FrameworkPropertyMetadata(defaultName()));
            ToolTipTextProperty.OverrideMetadata(typeof(CancelToolBarButton), new FrameworkPropertyMetadata(defaultToolTipText()));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CancelToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) :
        base(defaultIcon(), defaultName(), toolTipText, style, visible, enabled)
        {
            IsExplicitlyCreated = true;
        }

        /// <summary>
        /// Default icon
        /// </summary>
        private static ImageSource defaultIcon()
        {
            // No image source is set; the glyph comes only from the DrawImage override.
            return null;
        }
        /// <summary>
        /// Default name
        /// </summary>
        private static string defaultName()
        {
            return StringTable.Lookup(1542083143);
        }
        /// <summary>
        /// Default tooltip text
        /// </summary>
        private static string defaultToolTipText()
        {
            // The tooltip uses the same lookup key as the name, so both show the same text by
            // default.
            return StringTable.Lookup(1542083143);
        }
         
        /// <summary>
        /// Icon
        /// </summary>
        protected override void DrawImage(System.Drawing.Graphics g, Environment viewport, int x, int y, int width, int height)
        {
            bool isDark = viewport.GetBackground().IsDark;

            // An explicit Light or Dark theme decides the bitmap. Any other theme falls back to
            // IsDark: bitmap 02 when the background is dark, bitmap 01 when it is light.
            switch (viewport.GetBackground().ColorTheme)
            {
                case colorThemeType.Light:
                    DrawImage(g, BitmapResources.GetBitmap01(), x, y, width, height);
                    break;
                case colorThemeType.Dark:
                    DrawImage(g, BitmapResources.GetBitmap02(), x, y, width, height);
                    break;
                default:
                    {
                        if (isDark)
                            DrawImage(g, BitmapResources.GetBitmap02(), x, y, width, height);
                        else
                            DrawImage(g, BitmapResources.GetBitmap01(), x, y, width, height);
                    }
                    break;
            }
        }

        internal bool IsModified()
        {
            // Returns true as soon as any one property differs from its default. For example,
            // changing only Visible makes it true. Image is compared with a null default, so any
            // image that has been set counts as a change.
            return Image != defaultIcon() || Name != defaultName() || ToolTipText != defaultToolTipText() || StyleMode != DefaultStyleMode() || Visible != DefaultVisible() || Enabled != DefaultEnabled();
        }
    }
}
#endregion
