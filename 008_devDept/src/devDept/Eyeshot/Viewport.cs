using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// One view of the workspace: a rectangle of the control with its own camera, display mode,
    /// background, navigation settings and on-screen items (toolbars, icons, labels, legends, grids).
    /// Screen points are in pixels of the control, y down; the viewport maps them to and from the
    /// world through its camera.
    /// </summary>
    public partial class Viewport : IViewport
    {
        public Viewport()
        {
            Camera = new Camera();
            DisplayMode = displayType.Shaded;
            InitialView = viewType.Trimetric;
            ToolBars = new ToolBar[0];
            Legends = new Legend[0];
            Grids = new Grid[0];
            OriginSymbols = new OriginSymbol[0];
            SavedViews = new SavedViewsManager(10);
            Labels = new Control.Labels.LabelList();
        }

        public Camera Camera { get; set; }

        /// <summary>
        /// Gets the workspace this viewport belongs to.
        /// </summary>
        public Workspace ParentWorkspace { get; internal set; }

        /// <summary>
        /// Gets or sets the top left corner of the viewport in the control.
        /// </summary>
        public Point Location { get; set; }

        public Size Size { get; set; }

        public displayType DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the view the viewport starts with and goes back to.
        /// </summary>
        public viewType InitialView { get; set; }

        public BackgroundSettings Background { get; set; }

        public RotateSettings Rotate { get; set; }

        public ZoomSettings Zoom { get; set; }

        public PanSettings Pan { get; set; }

        public NavigationSettings Navigation { get; set; }

        public ViewCubeIcon ViewCubeIcon { get; set; }

        public CoordinateSystemIcon CoordinateSystemIcon { get; set; }

        public OriginSymbol OriginSymbol { get; set; }

        public OriginSymbol[] OriginSymbols { get; set; }

        public ToolBar[] ToolBars { get; set; }

        public Legend[] Legends { get; set; }

        /// <summary>
        /// Gets or sets the histogram the viewport shows; null for none.
        /// </summary>
        public Histogram Histogram { get; set; }

        public Grid[] Grids { get; set; }

        /// <summary>
        /// Gets the first toolbar, null when there is none.
        /// </summary>
        public ToolBar ToolBar
        {
            get { return ToolBars != null && ToolBars.Length > 0 ? ToolBars[0] : null; }
        }

        /// <summary>
        /// Gets the first legend, null when there is none.
        /// </summary>
        public Legend Legend
        {
            get { return Legends != null && Legends.Length > 0 ? Legends[0] : null; }
        }

        /// <summary>
        /// Gets the first grid, null when there is none.
        /// </summary>
        public Grid Grid
        {
            get { return Grids != null && Grids.Length > 0 ? Grids[0] : null; }
        }

        /// <summary>
        /// Gets or sets the history of the views of this viewport.
        /// </summary>
        public SavedViewsManager SavedViews
        {
            get { return _savedViews; }
            set
            {
                _savedViews = value;
                if (value != null)
                    value.viewport = this;
            }
        }

        private SavedViewsManager _savedViews;

        public Control.Labels.LabelList Labels { get; set; }

        /// <summary>
        /// Gets or sets whether labels that overlap others are hidden.
        /// </summary>
        public bool AutoHideLabels { get; set; }

        /// <summary>
        /// Gets or sets the on-screen size in pixels below which entities are skipped in still
        /// frames; 0 skips none.
        /// </summary>
        public int SmallSizeStill { get; set; }

        public bool ShowVertices { get; set; }

        public bool ShowVertexIndices { get; set; }

        /// <summary>
        /// Gets the viewport rectangle as { x, y, width, height }.
        /// </summary>
        public int[] GetViewFrame()
        {
            return new int[] { Location.X, Location.Y, Size.Width, Size.Height };
        }

        /// <summary>
        /// Gets the viewport rectangle as { x, y, width, height } with y measured from the bottom of a control
        /// <paramref name="height"/> pixels high.
        /// </summary>
        internal int[] GetNormalizedSize(int height)
        {
            return new int[] { Location.X, height - Location.Y - Size.Height, Size.Width, Size.Height };
        }

        /// <summary>
        /// Tells whether the control point <paramref name="screenPoint"/> falls in the viewport.
        /// </summary>
        public bool Contains(Point screenPoint)
        {
            return new Rectangle(Location, Size).Contains(screenPoint);
        }

        /// <summary>
        /// Converts a point of the control to a point of the viewport.
        /// </summary>
        public Point ScreenToViewport(Point screenPoint)
        {
            return new Point(screenPoint.X - Location.X, screenPoint.Y - Location.Y);
        }

        /// <summary>
        /// Converts a point of the viewport to a point of the control.
        /// </summary>
        public Point ViewportToScreen(Point viewportPoint)
        {
            return new Point(viewportPoint.X + Location.X, viewportPoint.Y + Location.Y);
        }

        /// <summary>
        /// Moves the mouse cursor to the point (x, y) of the viewport.
        /// </summary>
        internal void SetCursorPositionProgrammatically(int x, int y)
        {
            System.Windows.Forms.Cursor.Position = ParentWorkspace.PointToScreen(ViewportToScreen(new Point(x, y)));
        }

        /// <summary>
        /// Called before <see cref="DrawOverlay"/>, when the on-screen items are drawn over the
        /// scene; override to draw custom items under the overlay.
        /// </summary>
        protected internal virtual void PreDrawOverlay(Workspace.DrawSceneParams data)
        {
        }

        /// <summary>
        /// Called when the on-screen items are drawn over the scene; override to draw custom items.
        /// </summary>
        protected internal virtual void DrawOverlay(Workspace.DrawSceneParams data)
        {
        }

        /// <summary>
        /// Called last, after the overlay and the magnifying glass are drawn; override to draw
        /// custom items on top of everything.
        /// </summary>
        protected internal virtual void PostDrawOverlay(Workspace.DrawSceneParams data)
        {
        }

        /// <summary>
        /// Draws the selection rectangle from <paramref name="start"/> to <paramref name="end"/>
        /// (control points) over <paramref name="viewport"/>, <paramref name="height"/> pixels high: filled
        /// with the color of the selection kind and bordered with the same color made opaque.
        /// </summary>
        internal void DrawSelectionBox(Graphics.RenderContextBase renderContext, Viewport viewport, SelectionBoxColorsSettings colors, int height, actionType action, Point start, Point end)
        {
            Point a = viewport.ScreenToViewport(start);
            Point b = viewport.ScreenToViewport(end);
            float y1 = height - a.Y, y2 = height - b.Y;

            Color color;
            if (action == actionType.SelectVisibleByBox)
                color = colors.Visible;
            else if (action == actionType.SelectByBoxEnclosed)
                color = colors.Enclosed;
            else
                color = colors.Crossing;

            viewport.SetProjection2D(true, true, 0f, 0.001f);

            renderContext.PushBlendState();
            renderContext.SetState(Graphics.blendStateType.Blend);
            renderContext.SetColorWireframe(color, true);
            renderContext.DrawQuads2D(new float[] { a.X, y1, b.X, y1, b.X, y2, a.X, y2 });
            renderContext.SetColorWireframe(Color.FromArgb(255, color), true);
            renderContext.DrawLineStrip(new Point2D[] { new Point2D(a.X, y1), new Point2D(b.X, y1), new Point2D(b.X, y2), new Point2D(a.X, y2), new Point2D(a.X, y1) });
            renderContext.PopBlendState();
        }

        /// <summary>
        /// Makes the render context draw on this viewport (when <paramref name="setViewport"/>) and
        /// sets its camera matrices for a control <paramref name="height"/> pixels high.
        /// </summary>
        internal void InitializeViewportSize(int height, bool setViewport)
        {
            if (setViewport)
                SetViewport();

            SetCameraMatrices(height, true);
        }

        /// <summary>
        /// Makes the render context draw on this viewport with identity matrices, so that what is
        /// drawn next is given in normalized device coordinates.
        /// </summary>
        internal void TranslateViewportToId(int height)
        {
            double[] identity = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

            SetViewport();
            RenderContext?.SetMatrices(identity, identity);
        }

        /// <summary>
        /// Saves the camera, to be put back by <see cref="RestoreView"/>.
        /// </summary>
        public void SaveView(out Camera savedView)
        {
            savedView = (Camera)Camera.Clone();
        }

        public void RestoreView(Camera savedView)
        {
            Camera = (Camera)savedView.Clone();
        }

        /// <summary>
        /// Projects a world point on the viewport: X and Y in pixels from its bottom left corner, Z
        /// the depth from 0 (near plane) to 1 (far plane).
        /// </summary>
        public Point3D WorldToScreen(double x, double y, double z)
        {
            double[] m = GetModelViewProjection();
            double cx = m[0] * x + m[4] * y + m[8] * z + m[12];
            double cy = m[1] * x + m[5] * y + m[9] * z + m[13];
            double cz = m[2] * x + m[6] * y + m[10] * z + m[14];
            double cw = m[3] * x + m[7] * y + m[11] * z + m[15];

            return new Point3D((cx / cw + 1) / 2 * Size.Width, (cy / cw + 1) / 2 * Size.Height, (cz / cw + 1) / 2);
        }

        public Point3D WorldToScreen(Point3D worldPoint)
        {
            return WorldToScreen(worldPoint.X, worldPoint.Y, worldPoint.Z);
        }

        public Point3D[] WorldToScreen(IList<Point3D> worldPoints)
        {
            Point3D[] result = new Point3D[worldPoints.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = WorldToScreen(worldPoints[i]);
            return result;
        }

        /// <summary>
        /// Intersects the line of sight through the control point <paramref name="screenPoint"/> with
        /// <paramref name="plane"/>; false when they are parallel.
        /// </summary>
        public bool ScreenToPlane(Point screenPoint, PlaneEquation plane, out Point3D intersection)
        {
            Point p = ScreenToViewport(screenPoint);
            double ndcX = 2.0 * p.X / Size.Width - 1;
            double ndcY = 1 - 2.0 * p.Y / Size.Height;

            double[] inverse = Invert(GetModelViewProjection());
            Point3D near = Unproject(inverse, ndcX, ndcY, -1);
            Point3D far = Unproject(inverse, ndcX, ndcY, 1);

            double dx = far.X - near.X, dy = far.Y - near.Y, dz = far.Z - near.Z;
            double denominator = plane.X * dx + plane.Y * dy + plane.Z * dz;

            if (Math.Abs(denominator) < 1e-12)
            {
                intersection = null;
                return false;
            }

            double t = -plane.ValueAt(near) / denominator;
            intersection = new Point3D(near.X + t * dx, near.Y + t * dy, near.Z + t * dz);
            return true;
        }

        /// <summary>
        /// Intersects the lines of sight through <paramref name="screenPoints"/> with
        /// <paramref name="plane"/>, leaving out the points whose line is parallel to it.
        /// </summary>
        public Point3D[] ScreenToPlane(IList<Point> screenPoints, PlaneEquation plane)
        {
            List<Point3D> result = new List<Point3D>(screenPoints.Count);
            foreach (Point screenPoint in screenPoints)
            {
                if (ScreenToPlane(screenPoint, plane, out Point3D intersection))
                    result.Add(intersection);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Gets the projection of the camera for the size of the viewport (column-major, depth in [-1, 1]).
        /// </summary>
        private double[] GetProjection()
        {
            double aspect = Size.Height > 0 ? (double)Size.Width / Size.Height : 1;
            double near = Camera.Near, far = Camera.Far;
            double[] m = new double[16];

            if (Camera.ProjectionMode == projectionType.Perspective)
            {
                double halfWidth = near * Math.Tan(Camera.HorizontalAngleOfView * Math.PI / 360);
                double halfHeight = halfWidth / aspect;
                m[0] = near / halfWidth;
                m[5] = near / halfHeight;
                m[10] = -(far + near) / (far - near);
                m[11] = -1;
                m[14] = -2 * far * near / (far - near);
            }
            else
            {
                // The zoom factor scales the view: at 1 the viewport spans the camera distance.
                double halfWidth = Camera.Distance / (2 * Camera.ZoomFactor);
                double halfHeight = halfWidth / aspect;
                m[0] = 1 / halfWidth;
                m[5] = 1 / halfHeight;
                m[10] = -2 / (far - near);
                m[14] = -(far + near) / (far - near);
                m[15] = 1;
            }

            return m;
        }

        private double[] GetModelViewProjection()
        {
            Camera.UpdateMatrices();
            Camera.ProjectionMatrix = GetProjection();
            return Camera.GetModelViewProjectionMatrix(false);
        }

        internal static Point3D Unproject(double[] inverse, double x, double y, double z)
        {
            double rx = inverse[0] * x + inverse[4] * y + inverse[8] * z + inverse[12];
            double ry = inverse[1] * x + inverse[5] * y + inverse[9] * z + inverse[13];
            double rz = inverse[2] * x + inverse[6] * y + inverse[10] * z + inverse[14];
            double rw = inverse[3] * x + inverse[7] * y + inverse[11] * z + inverse[15];
            return new Point3D(rx / rw, ry / rw, rz / rw);
        }

        /// <summary>
        /// Inverts a column-major 4x4 matrix through Transformation (read in row order it is the
        /// transpose, whose inverse read back in row order is the column-major inverse).
        /// </summary>
        internal static double[] Invert(double[] m)
        {
            Transformation t = new Transformation(m);
            t.Invert();
            return t.ToArray();
        }

        /// <summary>
        /// The history of the views of a viewport: <see cref="Save"/> adds the current camera after
        /// the current view (dropping the views that followed it), <see cref="Previous"/> and
        /// <see cref="Next"/> move through the history and put its camera back.
        /// </summary>
        public class SavedViewsManager
        {
            internal Viewport viewport;

            private readonly List<Camera> views = new List<Camera>();

            private int current = -1;

            public SavedViewsManager(int maximumNumber)
            {
                MaximumNumber = maximumNumber;
            }

            /// <summary>
            /// Gets or sets how many views are kept; the oldest go first.
            /// </summary>
            public int MaximumNumber { get; set; }

            public void Save()
            {
                viewport.SaveView(out Camera saved);

                views.RemoveRange(current + 1, views.Count - current - 1);
                views.Add(saved);
                while (views.Count > MaximumNumber && views.Count > 1)
                    views.RemoveAt(0);
                current = views.Count - 1;
            }

            /// <summary>
            /// Replaces the current view with the current camera.
            /// </summary>
            public void UpdateCurrent()
            {
                if (current < 0)
                    return;

                viewport.SaveView(out Camera saved);
                views[current] = saved;
            }

            public void Previous()
            {
                if (current <= 0)
                    return;

                current--;
                viewport.RestoreView(views[current]);
            }

            public void Next()
            {
                if (current >= views.Count - 1)
                    return;

                current++;
                viewport.RestoreView(views[current]);
            }
        }
    }
}
