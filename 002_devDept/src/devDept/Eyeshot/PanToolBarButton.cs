using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the pan, which moves the view while the mouse is dragged.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<PanToolBarButton>))]
    public sealed class PanToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="PanToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Pan</b>. Default style is <b>ToggleButton</b>.</remarks>
        public PanToolBarButton()
            : this("Pan", styleType.ToggleButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PanToolBarButton"/> class.</summary>
        public PanToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.Pan", toolTipText, style, visible, enabled) {}
    }
}
