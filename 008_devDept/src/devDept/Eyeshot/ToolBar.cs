using System.Drawing;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A bar of buttons drawn over a viewport, with its place, margin, padding and background.
    /// </summary>
    public partial class ToolBar
    {
        /// <summary>
        /// Where the toolbar stands in the viewport.
        /// </summary>
        public enum positionType
        {
        }

        public ToolBar(positionType position, bool visible, ToolBarButton[] buttons, int margin, int padding,
            Color backgroundColor, double backgroundCornerRadius, Color backgroundBorderColor, double backgroundBorderWidth)
        {
            Position = position;
            Visible = visible;
            Buttons = new ToolBarButtonList();
            Buttons.AddRange(buttons);
            foreach (ToolBarButton button in buttons)
                button.Parent = this;
            Margin = margin;
            Padding = padding;
            BackgroundColor = backgroundColor;
            BackgroundCornerRadius = backgroundCornerRadius;
            BackgroundBorderColor = backgroundBorderColor;
            BackgroundBorderWidth = backgroundBorderWidth;
        }

        public positionType Position { get; set; }

        public bool Visible { get; set; }

        public ToolBarButtonList Buttons { get; set; }

        /// <summary>
        /// Gets or sets the distance in pixels from the viewport border.
        /// </summary>
        public int Margin { get; set; }

        /// <summary>
        /// Gets or sets the space in pixels around the buttons.
        /// </summary>
        public int Padding { get; set; }

        public Color BackgroundColor { get; set; }

        public double BackgroundCornerRadius { get; set; }

        public Color BackgroundBorderColor { get; set; }

        public double BackgroundBorderWidth { get; set; }

        /// <summary>
        /// Lifts the buttons left pressed or just released and redraws the environment.
        /// </summary>
        internal void ReleaseButton(System.Windows.Forms.Control environment)
        {
            foreach (ToolBarButton button in Buttons)
            {
                if (button.GetState() == ToolBarButton.ToolBarButtonState.Down || button.GetState() == ToolBarButton.ToolBarButtonState.Mouseup)
                    button.Release();
            }

            environment.Invalidate();
        }

        /// <summary>
        /// Toolbars belong to their viewport and are drawn in it whether it is the current one or not.
        /// </summary>
        internal bool ControlOverridesMe(bool isCurrentViewport, bool hasFocus)
        {
            return true;
        }

        /// <summary>
        /// Gets the toolbar itself, which the designer keeps to reuse it.
        /// </summary>
        public ToolBar Owner
        {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets the rectangle, in pixels of the control, the toolbar was last drawn in.
        /// </summary>
        internal Rectangle Bounds { get; set; }

        /// <summary>
        /// Tells whether the point (in pixels of the control) is on the visible toolbar.
        /// </summary>
        internal bool Contains(int x, int y)
        {
            return Visible && Bounds.Contains(x, y);
        }
    }
}
