using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the zoom window, which zooms on the rectangle dragged in the viewport.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<ZoomWindowToolBarButton>))]
    public sealed class ZoomWindowToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="ZoomWindowToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Zoom Window</b>. Default style is <b>ToggleButton</b>.</remarks>
        public ZoomWindowToolBarButton()
            : this("Zoom Window", styleType.ToggleButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ZoomWindowToolBarButton"/> class.</summary>
        public ZoomWindowToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.ZoomWindow", toolTipText, style, visible, enabled) {}
    }
}
