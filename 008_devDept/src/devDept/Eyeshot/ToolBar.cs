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
        /// Gets the toolbar itself, which the designer keeps to reuse it.
        /// </summary>
        public ToolBar Owner
        {
            get { return this; }
        }
    }
}
