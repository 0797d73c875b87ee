using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot
{
    /// <summary>Represents a toolbar button for the home, which restores the initial view of the viewport.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<HomeToolBarButton>))]
    public sealed class HomeToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="HomeToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Home</b>. Default style is <b>PushButton</b>.</remarks>
        public HomeToolBarButton()
            : this("Home", styleType.PushButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="HomeToolBarButton"/> class.</summary>
        public HomeToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"Viewport.Home", toolTipText, style, visible, enabled) {}
    }
}
