using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the rotate, which turns the view while the mouse is dragged.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<RotateToolBarButton>))]
    public sealed class RotateToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="RotateToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Rotate</b>. Default style is <b>ToggleButton</b>.</remarks>
        public RotateToolBarButton()
            : this("Rotate", styleType.ToggleButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="RotateToolBarButton"/> class.</summary>
        public RotateToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.Rotate", toolTipText, style, visible, enabled) {}
    }
}
