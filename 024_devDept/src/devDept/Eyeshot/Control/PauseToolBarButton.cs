using devDept.Eyeshot.Control.Converters;

namespace devDept.Eyeshot.Control
{
    /// <summary>Represents a push button toolbar button that pauses the playing of an animation; it is shown in place of the start button while one plays.</summary>
    [System.ComponentModel.TypeConverter(typeof(DefaultToolBarButtonConverter<PauseToolBarButton>))]
    public sealed class PauseToolBarButton : DefaultToolBarButton
    {
        /// <summary>Initializes a new instance of the <see cref="PauseToolBarButton"/> class.</summary>
        /// <remarks>Default tooltiptext is <b>Pause playing of animation</b>. Default style is <b>PushButton</b>.</remarks>
        public PauseToolBarButton()
            : this("Pause playing of animation", styleType.PushButton, DefaultToolBarButton.GetDefaultVisible(), DefaultToolBarButton.GetDefaultEnabled())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PauseToolBarButton"/> class.</summary>
        public PauseToolBarButton(string toolTipText, styleType style, bool visible, bool enabled) : base(null, @"PauseToolBarButton", toolTipText, style, visible, enabled) {}
    }
}
