using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the magnifying glass, which enlarges the area under the mouse.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<MagnifyingGlassToolBarButton>))]
    public sealed class MagnifyingGlassToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="MagnifyingGlassToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Magnifying Glass</b>. Default style is <b>ToggleButton</b>.</remarks>
        public MagnifyingGlassToolBarButton()
            : this("Magnifying Glass", styleType.ToggleButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="MagnifyingGlassToolBarButton"/> class.</summary>
        public MagnifyingGlassToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.MagnifyingGlass", toolTipText, style, visible, enabled) {}
    }
}
