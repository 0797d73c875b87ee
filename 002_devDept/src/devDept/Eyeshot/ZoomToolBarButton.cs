using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the zoom, which zooms the viewport while the mouse is dragged.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<ZoomToolBarButton>))]
    public sealed class ZoomToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="ZoomToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Zoom</b>. Default style is <b>ToggleButton</b>.</remarks>
        public ZoomToolBarButton()
            : this("Zoom", styleType.ToggleButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ZoomToolBarButton"/> class.</summary>
        public ZoomToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.Zoom", toolTipText, style, visible, enabled) {}
    }
}
