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
    
        /// <summary>
        /// Draws the edges of the cube, turned by the camera after <see cref="InitialRotation"/>,
        /// at its corner of the viewport (in the 2D projection the caller set) and keeps the
        /// rectangle it covers in <see cref="Bounds"/>.
        /// </summary>
        internal void DrawInternal(Control.Workspace.DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;
            float size = Size * data.DrawScale;
            PointF c = OverlayImage.CornerCenter(viewport, Position, size * 1.5f);
            double half = size / 2;

            Geometry.Transformation initial = new Geometry.Identity();
            if (InitialRotation != null)
            {
                InitialRotation.ToAxisAngle(out Geometry.Vector3D axis, out double degrees);
                initial = new Geometry.Rotation(degrees * System.Math.PI / 180, axis);
            }

            Geometry.Point3D[] corners = new Geometry.Point3D[8];
            for (int i = 0; i < 8; i++)
            {
                Geometry.Vector3D v = new Geometry.Vector3D((i & 1) == 0 ? -half : half, (i & 2) == 0 ? -half : half, (i & 4) == 0 ? -half : half);
                Geometry.Vector3D eye = OverlayImage.ToEye(viewport.Camera, initial * v);
                corners[i] = new Geometry.Point3D(c.X + eye.X, c.Y + eye.Y, 0);
            }

            var lines = new System.Collections.Generic.List<Geometry.Point3D>();
            for (int i = 0; i < 8; i++)
                for (int bit = 1; bit < 8; bit <<= 1)
                    if ((i & bit) == 0)
                    {
                        lines.Add(corners[i]);
                        lines.Add(corners[i | bit]);
                    }

            Graphics.RenderContextBase renderContext = data.RenderContext;
            renderContext.SetShader(Graphics.shaderType.NoLights);
            renderContext.SetColorWireframe(Hovered ? HighlightColor : EdgeColor);
            renderContext.DrawLines(lines.ToArray());

            int extent = (int)System.Math.Ceiling(size * 1.5);
            Point topLeft = viewport.Port2CtrlRect(new Point((int)(c.X - extent / 2f), (int)(c.Y + extent / 2f)));
            Bounds = new Rectangle(topLeft, new Size(extent, extent));
        }
}
}
