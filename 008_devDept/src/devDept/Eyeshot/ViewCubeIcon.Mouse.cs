using System.Drawing;
using System.Windows.Forms;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Where the view cube stands in its viewport, and how it takes the mouse.
    /// </summary>
    public partial class ViewCubeIcon
    {
        /// <summary>
        /// Gets the square, in control pixels, the cube takes in the corner of the viewport given by
        /// <see cref="Position"/>.
        /// </summary>
        internal Rectangle GetBounds(Viewport viewport)
        {
            Rectangle r = viewport.GetViewportRectangle();
            int x = Position == coordinateSystemPositionType.TopRight || Position == coordinateSystemPositionType.BottomRight ? r.Right - Size : r.Left;
            int y = Position == coordinateSystemPositionType.BottomLeft || Position == coordinateSystemPositionType.BottomRight ? r.Bottom - Size : r.Top;
            return new Rectangle(x, y, Size, Size);
        }

        /// <summary>
        /// A press on a visible, enabled cube is the cube's: the left button starts dragging it.
        /// Returns whether the press was on the cube.
        /// </summary>
        internal bool OnMouseDown(MouseEventArgs e, Viewport viewport)
        {
            Dragging = false;

            if (!Visible || !Enabled || !GetBounds(viewport).Contains(e.Location))
                return false;

            Dragging = e.Button == MouseButtons.Left;
            return true;
        }

        /// <summary>
        /// Follows the mouse over the cube; <paramref name="overOtherElement"/> means another element
        /// on top already has the mouse. Returns whether the hover changed, so a repaint is needed.
        /// </summary>
        internal bool OnMouseMove(MouseEventArgs e, Viewport viewport, bool overOtherElement)
        {
            if (e.Button == MouseButtons.None)
                Dragging = false;

            bool hovered = Visible && Enabled && !overOtherElement && GetBounds(viewport).Contains(e.Location);
            if (hovered == Hovered)
                return false;

            Hovered = hovered;
            return true;
        }

        /// <summary>
        /// Turns the camera by the mouse movement while the cube is dragged.
        /// </summary>
        internal void DragRotate(MouseEventArgs e, Viewport viewport, Point location, int dx, int dy)
        {
            viewport.RotateCamera(-dx, -dy, false);
        }
    }
}
