using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the zoom fit, which fits the scene in the viewport.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<ZoomFitToolBarButton>))]
    public sealed class ZoomFitToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="ZoomFitToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Zoom Fit</b>. Default style is <b>PushButton</b>.</remarks>
        public ZoomFitToolBarButton()
            : this("Zoom Fit", styleType.PushButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ZoomFitToolBarButton"/> class.</summary>
        public ZoomFitToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.ZoomFit", toolTipText, style, visible, enabled) {}
    }
}
