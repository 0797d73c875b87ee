using System.Drawing;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A bar of buttons drawn over a viewport, with its place, margin, padding and background.
    /// </summary>
    public class ToolBar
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
        /// Gets the rectangle, in control pixels, of the button at <paramref name="index"/>: the
        /// buttons stand in a row from the top left corner of the viewport, <see cref="Margin"/>
        /// from its border and <see cref="Padding"/> apart, each as large as its image.
        /// </summary>
        internal Rectangle GetButtonRectangle(Viewport viewport, int index)
        {
            Rectangle r = viewport.GetViewportRectangle();
            int x = r.Left + Margin + Padding;

            for (int i = 0; i < index; i++)
            {
                if (Buttons[i].Visible)
                    x += GetButtonSize(Buttons[i]).Width + Padding;
            }

            return new Rectangle(new Point(x, r.Top + Margin + Padding), GetButtonSize(Buttons[index]));
        }

        private static Size GetButtonSize(ToolBarButton button)
        {
            return button.Image != null ? button.Image.Size : new Size(32, 32);
        }

        /// <summary>
        /// Gets the index of the visible button under <paramref name="location"/> in the active
        /// viewport of <paramref name="workspace"/>, -1 for none.
        /// </summary>
        internal int GetButtonAt(Workspace workspace, Point location)
        {
            Viewport viewport = workspace.GetActiveViewport();

            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Buttons[i].Visible && GetButtonRectangle(viewport, i).Contains(location))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// A left press on an enabled button pushes it. Returns whether the press was on a button.
        /// </summary>
        internal bool OnMouseDown(Workspace workspace, System.Windows.Forms.MouseEventArgs e)
        {
            int index = GetButtonAt(workspace, e.Location);
            if (index < 0)
                return false;

            ToolBarButton button = Buttons[index];
            if (e.Button == System.Windows.Forms.MouseButtons.Left && button.IsSelectable())
                button.SetDownPressed();

            return true;
        }

        private int hoveredIndex = -1;

        /// <summary>
        /// Follows the mouse over the buttons, repainting when the button under it changes; returns
        /// whether the mouse is over a button.
        /// </summary>
        internal bool OnMouseMove(Workspace workspace, System.Windows.Forms.MouseEventArgs e)
        {
            int index = GetButtonAt(workspace, e.Location);
            if (index != hoveredIndex)
            {
                hoveredIndex = index;
                workspace.Invalidate();
            }

            return index >= 0;
        }

        /// <summary>
        /// Gets the toolbar itself, which the designer keeps to reuse it.
        /// </summary>
        public ToolBar Owner
        {
            get { return this; }
        }
    }
}
