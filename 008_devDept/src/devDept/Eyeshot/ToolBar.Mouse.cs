using System.Drawing;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Where the buttons of the toolbar stand in its viewport, and how they take the mouse.
    /// </summary>
    public partial class ToolBar
    {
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
        /// Gets the index of the visible button under <paramref name="location"/> in
        /// <paramref name="viewport"/>, -1 for none.
        /// </summary>
        internal int GetButtonAt(Viewport viewport, Point location)
        {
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
        internal bool OnMouseDown(Viewport viewport, System.Windows.Forms.MouseEventArgs e)
        {
            int index = GetButtonAt(viewport, e.Location);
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
        internal bool OnMouseMove(System.Windows.Forms.Control control, Viewport viewport, System.Windows.Forms.MouseEventArgs e)
        {
            int index = GetButtonAt(viewport, e.Location);
            if (index != hoveredIndex)
            {
                hoveredIndex = index;
                control.Invalidate();
            }

            return index >= 0;
        }
    }
}
