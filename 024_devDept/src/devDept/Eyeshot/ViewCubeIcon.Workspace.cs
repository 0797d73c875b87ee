using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The view cube as the workspace's mouse handling sees it.
    /// </summary>
    public partial class ViewCubeIcon
    {
        /// <summary>
        /// Gets or sets the rectangle, in control pixels, the cube was last drawn in; empty until
        /// it is drawn.
        /// </summary>
        internal Rectangle Bounds { get; set; }

        /// <summary>
        /// Tells whether the control point falls on the cube.
        /// </summary>
        public bool Contains(Point location)
        {
            return Bounds.Contains(location);
        }

        /// <summary>
        /// Tells whether the cube, shown and enabled, can take the mouse at the control point: the
        /// point must be inside the viewport frame { x, y, width, height }.
        /// </summary>
        internal bool HitTest(Viewport viewport, int[] viewFrame, Point location)
        {
            return Visible && Enabled && new Rectangle(viewFrame[0], viewFrame[1], viewFrame[2], viewFrame[3]).Contains(location);
        }

        /// <summary>
        /// A mouse release on the cube is taken by it; true when it lands on the cube.
        /// </summary>
        internal bool OnMouseUp(System.Windows.Forms.MouseEventArgs e, Viewport viewport)
        {
            return HitTest(viewport, viewport.GetViewFrame(), e.Location) && Contains(e.Location);
        }
    }
}
