using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the share, which tells how to share the model.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<ShareToolBarButton>))]
    public sealed class ShareToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="ShareToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Share</b>. Default style is <b>PushButton</b>.</remarks>
        public ShareToolBarButton()
            : this("Share", styleType.PushButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ShareToolBarButton"/> class.</summary>
        public ShareToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.Share", toolTipText, style, visible, enabled) {}
    }
}
