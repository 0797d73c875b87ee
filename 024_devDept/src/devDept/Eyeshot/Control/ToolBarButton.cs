using System.Drawing;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// A button of a viewport toolbar: its images, tooltip, style, visibility and enabled state,
    /// and the state the mouse leaves it in.
    /// </summary>
    public class ToolBarButton
    {
        /// <summary>Button styles.</summary>
        public enum styleType
        {
            /// <summary>Pressed while the mouse button is down.</summary>
            PushButton,
            /// <summary>Stays pressed until clicked again.</summary>
            ToggleButton,
            /// <summary>A gap between buttons.</summary>
            Separator
        }

        /// <summary>States a button is drawn in.</summary>
        public enum ToolBarButtonState
        {
            Normal,
            Hot,
            Down,
            Mouseup,
            Highlighted
        }

        /// <summary>How the mouse acted on a button.</summary>
        public enum ToolBarClickType
        {
            Normal,
            MouseOver,
            Pressed
        }

        private ToolBarButtonState state = ToolBarButtonState.Normal;

        public ToolBarButton(Image image, string name, string toolTipText, styleType styleMode, bool visible, bool enabled)
        {
            Image = image;
            Name = name;
            ToolTipText = toolTipText;
            StyleMode = styleMode;
            Visible = visible;
            Enabled = enabled;
        }

        public ToolBarButton(Image image, string name, string toolTipText, styleType styleMode, bool visible, bool enabled, Image downImage, Image hoverImage)
            : this(image, name, toolTipText, styleMode, visible, enabled)
        {
            DownImage = downImage;
            HoverImage = hoverImage;
        }

        /// <summary>Image drawn in the normal state.</summary>
        /// <summary>Whether the button is left out of the property grid's button list.</summary>
        internal bool excludeFromPropertyGrid;

        public Image Image { get; set; }

        /// <summary>Image drawn while pressed.</summary>
        public Image DownImage { get; set; }

        /// <summary>Image drawn while the mouse is over the button.</summary>
        public Image HoverImage { get; set; }

        /// <summary>Name of the button.</summary>
        public string Name { get; set; }

        /// <summary>Text shown when the mouse hovers over the button.</summary>
        public string ToolTipText { get; set; }

        /// <summary>Style of the button.</summary>
        public styleType StyleMode { get; set; }

        /// <summary>Whether the button is drawn.</summary>
        public bool Visible { get; set; }

        /// <summary>Whether the mouse can act on the button.</summary>
        public bool Enabled { get; set; }

        /// <summary>Whether a toggle button is down.</summary>
        public bool Pushed { get; set; }

        /// <summary>The toolbar holding the button.</summary>
        internal ToolBar Parent { get; set; }

        /// <summary>State the button is drawn in.</summary>
        internal ToolBarButtonState GetState()
        {
            return state;
        }

        /// <summary>A toggle button that is pushed shows as down whatever the mouse does.</summary>
        internal ToolBarButtonState GetDisplayState()
        {
            return StyleMode == styleType.ToggleButton && Pushed ? ToolBarButtonState.Down : state;
        }

        internal ToolBarClickType GetClickType()
        {
            switch (state)
            {
                case ToolBarButtonState.Down:
                    return ToolBarClickType.Pressed;
                case ToolBarButtonState.Hot:
                    return ToolBarClickType.MouseOver;
                default:
                    return ToolBarClickType.Normal;
            }
        }

        internal void SetDownPressed()
        {
            state = ToolBarButtonState.Down;
        }

        /// <summary>Releasing a pressed toggle button flips it.</summary>
        internal void SetUpPressed()
        {
            if (state == ToolBarButtonState.Down && StyleMode == styleType.ToggleButton)
                Pushed = !Pushed;
            state = ToolBarButtonState.Mouseup;
        }

        /// <summary>Lifts the button: a toggle button is no longer pushed.</summary>
        internal void Release()
        {
            Pushed = false;
            state = ToolBarButtonState.Normal;
        }

        /// <summary>Whether the button is one of the workspace's own buttons (zoom, pan, rotate ...).</summary>
        internal virtual bool IsDefaultButton()
        {
            return false;
        }

        /// <summary>Releases a toggle button.</summary>
        internal void ResetToggle()
        {
            if (StyleMode == styleType.ToggleButton)
                Pushed = false;
        }

        /// <summary>Pushes a toggle button that is not pushed yet.</summary>
        internal void ToggleOnIfNotSelected()
        {
            if (StyleMode == styleType.ToggleButton && !Pushed)
                Pushed = true;
        }

        internal virtual bool IsSelectable()
        {
            return Enabled && StyleMode != styleType.Separator;
        }

        internal virtual bool IsFocusable()
        {
            return IsSelectable();
        }

        internal void SetState(ToolBarButtonState value)
        {
            state = value;
        }
    }
}
