using System;
using System.Collections.Generic;
using System.Drawing;
using Entity = devDept.Eyeshot.Entities.Entity;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The camera navigation of the viewport that the workspace calls: views, orbit, zoom, pan and fit.
    /// Angles are in degrees; screen points are in pixels of the control, y down.
    /// </summary>
    public partial class Viewport
    {
        /// <summary>
        /// Degrees the camera turns for each pixel the mouse moves.
        /// </summary>
        private const double DegreesPerPixel = 0.5;

        /// <summary>
        /// The point where the rotation started (the mouse down point); each rotation step goes on from it.
        /// </summary>
        internal Point lastRotationPoint;

        /// <summary>
        /// Gets the display mode the viewport draws with.
        /// </summary>
        internal displayType displayMode
        {
            get { return DisplayMode; }
        }

        internal displayType CurrentDisplayMode
        {
            get { return DisplayMode; }
        }

        internal displayType currentDisplayMode
        {
            get { return DisplayMode; }
        }

        internal displayType EffectiveDisplayMode
        {
            get { return DisplayMode; }
        }

        /// <summary>
        /// Multiplier of the screen scaling that gives the size in pixels of the points drawn on
        /// vertices.
        /// </summary>
        internal float ReverseZoomMultiplier { get; set; } = 1;

        /// <summary>The inverse of the matrix taking world points to the viewport's clip space.</summary>
        internal double[] inverseWorldToScreenMatrix
        {
            get { return Invert(GetModelViewProjection()); }
        }

        /// <summary>The projection matrix of the viewport's camera.</summary>
        internal double[] projectionMatrix
        {
            get { return GetProjection(); }
        }

        internal int screenWidth
        {
            get { return Size.Width; }
        }

        internal int screenHeight
        {
            get { return Size.Height; }
        }

        /// <summary>
        /// Gets the viewport rectangle in the control.
        /// </summary>
        public Rectangle GetViewportRectangle()
        {
            return new Rectangle(Location, Size);
        }

        /// <summary>
        /// Gets the color the background starts with: the top color of the background settings.
        /// </summary>
        internal Color GetBackgroundColor()
        {
            return Background != null ? Background.TopColor : Color.Empty;
        }

        public void AdjustNearAndFarPlanes()
        {
            Camera.AdjustNearAndFarPlanes();
        }

        public void Dispose()
        {
            Camera?.Dispose();
        }

        /// <summary>
        /// Looks at the scene from a standard view.
        /// </summary>
        public void SetView(viewType view)
        {
            SetView(view, false, false);
        }

        /// <summary>
        /// Looks at the scene from a standard view; <paramref name="fit"/> zooms to the scene extents.
        /// </summary>
        public void SetView(viewType view, bool fit, bool animate, int margin = 10, bool selectedOnly = false, int firstView = 0)
        {
            SetRotation(Camera.ToQuaternion(view), fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Looks along <paramref name="direction"/> with the world Z axis up (Y when looking along Z).
        /// </summary>
        public void SetView(Vector3D direction, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            bool alongZ = Math.Abs(direction.X) < 1e-9 && Math.Abs(direction.Y) < 1e-9;
            SetView(direction, alongZ ? Vector3D.AxisY : Vector3D.AxisZ, fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Looks along <paramref name="direction"/> with <paramref name="upVector"/> pointing up on the screen.
        /// </summary>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin = 10, bool selectedOnly = false)
        {
            SetRotation(Camera.LookingAlong(direction, upVector), fit, animate, margin, selectedOnly);
        }

        /// <summary>
        /// Looks along <paramref name="direction"/> with <paramref name="upVector"/> up; <paramref name="fit"/> zooms to <paramref name="entities"/>.
        /// </summary>
        public void SetView(Vector3D direction, Vector3D upVector, bool fit, bool animate, int margin, bool selectedOnly, IList<Entity> entities)
        {
            SetRotation(Camera.LookingAlong(direction, upVector), false, animate, margin, selectedOnly);

            if (fit && entities != null)
                ZoomFit(entities, selectedOnly, false, Zoom != null ? Zoom.PerspectiveFitMode : Camera.perspectiveFitType.Quick, false, false, margin, animate, true, false);
        }

        private void SetRotation(Quaternion rotation, bool fit, bool animate, int margin, bool selectedOnly)
        {
            if (rotation == null)
                return;

            Camera.Rotation = rotation;
            Camera.UpdateMatrices();

            if (fit)
                FitScene(selectedOnly, margin, animate);
        }

        private void FitScene(bool selectedOnly, int margin, bool animate)
        {
            if (ParentWorkspace != null)
                ZoomFit(ParentWorkspace.Entities, selectedOnly, false, Zoom != null ? Zoom.PerspectiveFitMode : Camera.perspectiveFitType.Quick, false, false, margin, animate, true, false);
        }

        /// <summary>
        /// Puts the camera at the given rotation, target, distance and zoom.
        /// </summary>
        public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor, bool animate)
        {
            Camera.Rotation = rotation;
            Camera.Target = target;
            Camera.Distance = distance;
            Camera.ZoomFactor = zoomFactor;
            Camera.AdjustNearAndFarPlanes();
            Camera.UpdateMatrices();
        }

        /// <summary>
        /// Orbits the camera by the mouse move from the rotation start point to <paramref name="mouseLocation"/>.
        /// </summary>
        public void RotateCamera(Point mouseLocation)
        {
            RotateCamera(mouseLocation.X - lastRotationPoint.X, mouseLocation.Y - lastRotationPoint.Y, false);
            lastRotationPoint = mouseLocation;
        }

        /// <summary>
        /// Orbits the camera about its center of rotation: <paramref name="dx"/> pixels about the
        /// screen vertical, <paramref name="dy"/> pixels about the screen horizontal.
        /// </summary>
        public void RotateCamera(int dx, int dy, bool animate)
        {
            Camera.GetFrame(out _, out Vector3D xAxis, out Vector3D yAxis, out _);
            double degreesPerPixel = DegreesPerPixel * (Rotate != null && Rotate.Speed > 0 ? Rotate.Speed : 1);

            // A turntable turns about the world Z axis, a trackball about the screen vertical.
            if (dx != 0)
                Orbit(Rotate != null && Rotate.RotationMode == rotationType.Turntable ? Vector3D.AxisZ : yAxis, -dx * degreesPerPixel);
            if (dy != 0)
                Orbit(xAxis, -dy * degreesPerPixel);
        }

        public void RotateCamera(int dx, int dy)
        {
            RotateCamera(dx, dy, false);
        }

        /// <summary>
        /// Orbits the camera by the mouse move from <paramref name="from"/> to <paramref name="to"/>.
        /// </summary>
        public void RotateCamera(Point from, Point to)
        {
            RotateCamera(to.X - from.X, to.Y - from.Y, false);
        }

        /// <summary>
        /// Orbits the camera by <paramref name="angle"/> about a world axis through its center of
        /// rotation; <paramref name="toward"/> false turns the other way.
        /// </summary>
        public void RotateCamera(Vector3D axisOfRotation, double angle, bool toward, bool animate)
        {
            Orbit(axisOfRotation, toward ? angle : -angle);
        }

        /// <summary>
        /// Turns the camera by <paramref name="degrees"/> about <paramref name="axis"/> through the
        /// center of rotation: the camera and its target move, the scene stays.
        /// </summary>
        private void Orbit(Vector3D axis, double degrees)
        {
            Camera.Rotate(GetViewFrame(), rotationCenterType.Point, axis, degrees, true, false, out _, out _, out _);
        }

        public void ZoomCamera(int dy)
        {
            ZoomCamera(dy, false);
        }

        public void ZoomCamera(int dy, bool animate)
        {
            ZoomCamera(dy, Zoom != null ? Zoom.Speed : 1, animate);
        }

        public void ZoomCamera(int dy, double zoomSpeed)
        {
            ZoomCamera(dy, zoomSpeed, false);
        }

        /// <summary>
        /// Zooms in by one step of 10% times <paramref name="zoomSpeed"/> for every 120 units of
        /// <paramref name="dy"/> (a mouse wheel notch), out for negative values.
        /// </summary>
        public void ZoomCamera(int dy, double zoomSpeed, bool animate)
        {
            double factor = Math.Pow(1 + 0.1 * (zoomSpeed > 0 ? zoomSpeed : 1), dy / 120.0);

            if (Zoom != null && Zoom.ReverseMouseWheel)
                factor = 1 / factor;

            if (Camera.ProjectionMode == projectionType.Perspective)
            {
                Camera.Distance /= factor;
                Camera.AdjustNearAndFarPlanes();
            }
            else
                Camera.ZoomFactor *= factor;

            Camera.UpdateMatrices();
        }

        public void ZoomCamera(Point mousePos, int dy)
        {
            ZoomCamera(mousePos, dy, false);
        }

        /// <summary>
        /// Zooms keeping the point under <paramref name="mousePos"/> where it is on the screen.
        /// </summary>
        public void ZoomCamera(Point mousePos, int dy, bool animate)
        {
            Point3D before = ScreenToWorld(mousePos);
            ZoomCamera(dy, animate);
            Point3D after = ScreenToWorld(mousePos);

            if (before == null || after == null)
                return;

            Camera.Move(before.X - after.X, before.Y - after.Y, before.Z - after.Z);
            Camera.UpdateMatrices();
        }

        public void PanCamera(Point from, Point to)
        {
            PanCamera(from, to, false);
        }

        /// <summary>
        /// Moves the camera so that the scene point under <paramref name="from"/> goes under <paramref name="to"/>.
        /// </summary>
        public void PanCamera(Point from, Point to, bool animate)
        {
            Point3D p1 = ScreenToWorld(from);
            Point3D p2 = ScreenToWorld(to);

            if (p1 == null || p2 == null)
                return;

            Camera.Move(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
            Camera.UpdateMatrices();
        }

        /// <summary>
        /// Gets the point under <paramref name="screenPoint"/> on the plane through the camera target
        /// facing the camera; null when the line of sight misses it.
        /// </summary>
        public Point3D ScreenToWorld(Point screenPoint)
        {
            return ScreenToPlane(screenPoint, new PlaneEquation(Camera.Target, Camera.ViewNormal), out Point3D result) ? result : null;
        }

        public Point3D[] ScreenToWorld(IList<Point> screenPoints)
        {
            return ScreenToPlane(screenPoints, new PlaneEquation(Camera.Target, Camera.ViewNormal));
        }

        /// <summary>
        /// Zooms and pans so that the window between <paramref name="p1"/> and <paramref name="p2"/>
        /// fills the viewport.
        /// </summary>
        public void ZoomWindow(Point p1, Point p2, bool animate)
        {
            int width = Math.Abs(p2.X - p1.X), height = Math.Abs(p2.Y - p1.Y);
            if (width == 0 || height == 0 || Size.Width == 0 || Size.Height == 0)
                return;

            Point3D center = ScreenToWorld(new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2));
            if (center == null)
                return;

            Camera.Target = center;
            double scale = Math.Max((double)width / Size.Width, (double)height / Size.Height);

            if (Camera.ProjectionMode == projectionType.Perspective)
            {
                Camera.Distance *= scale;
                Camera.AdjustNearAndFarPlanes();
            }
            else
                Camera.ZoomFactor /= scale;

            Camera.UpdateMatrices();
        }

        /// <summary>
        /// Zooms and pans so that the entities of the workspace fill the viewport.
        /// </summary>
        public void ZoomFit()
        {
            FitScene(false, Zoom != null ? Zoom.FitMargin : 10, false);
        }

        /// <summary>
        /// Zooms and pans so that the boxes of <paramref name="entities"/> (the selected ones only
        /// with <paramref name="selectedOnly"/>) fill the viewport, leaving <paramref name="margin"/>
        /// pixels around them.
        /// </summary>
        public void ZoomFit(IList<Entity> entities, bool selectedOnly, bool fitLabels, Camera.perspectiveFitType perspectiveFitMode, bool includeLabels, bool forceFollowPerspectiveFitMode, int margin, bool animate, bool updateSavedViews, bool leafOnly)
        {
            Point3D min = null, max = null;

            foreach (Entity entity in entities)
            {
                if (selectedOnly && !entity.Selected || entity.BoxMin == null || entity.BoxMax == null)
                    continue;

                if (min == null)
                {
                    min = (Point3D)entity.BoxMin.Clone();
                    max = (Point3D)entity.BoxMax.Clone();
                    continue;
                }

                min = new Point3D(Math.Min(min.X, entity.BoxMin.X), Math.Min(min.Y, entity.BoxMin.Y), Math.Min(min.Z, entity.BoxMin.Z));
                max = new Point3D(Math.Max(max.X, entity.BoxMax.X), Math.Max(max.Y, entity.BoxMax.Y), Math.Max(max.Z, entity.BoxMax.Z));
            }

            if (min == null)
                return;

            ZoomFit(min, max, margin);
        }

        public void ZoomFit(IList<SelectedItem> items, int margin)
        {
            ZoomFit(items, margin, Zoom != null ? Zoom.PerspectiveFitMode : Camera.perspectiveFitType.Quick);
        }

        /// <summary>
        /// Zooms and pans so that the boxes of the selected items, placed through the block
        /// references they sit in, fill the viewport.
        /// </summary>
        public void ZoomFit(IList<SelectedItem> items, int margin, Camera.perspectiveFitType perspectiveFitMode)
        {
            Point3D min = null, max = null;

            foreach (SelectedItem item in items)
            {
                Entity entity = item.Item as Entity;
                if (entity == null || entity.BoxMin == null || entity.BoxMax == null)
                    continue;

                Point3D a = entity.BoxMin, b = entity.BoxMax;
                for (int corner = 0; corner < 8; corner++)
                {
                    Point3D p = new Point3D((corner & 1) == 0 ? a.X : b.X, (corner & 2) == 0 ? a.Y : b.Y, (corner & 4) == 0 ? a.Z : b.Z);

                    // The stack gives the innermost reference first.
                    if (item.Parents != null)
                        foreach (Entities.BlockReference parent in item.Parents)
                            p = parent.Transformation * p;

                    min = min == null ? p : new Point3D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
                    max = max == null ? p : new Point3D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
                }
            }

            if (min != null)
                ZoomFit(min, max, margin);
        }

        /// <summary>
        /// Centers the camera on the box and sets its distance (perspective) or zoom (orthographic)
        /// so that the sphere around the box fits the viewport less the margin.
        /// </summary>
        private void ZoomFit(Point3D min, Point3D max, int margin)
        {
            Camera.Target = new Point3D((min.X + max.X) / 2, (min.Y + max.Y) / 2, (min.Z + max.Z) / 2);

            double radius = Math.Sqrt((max.X - min.X) * (max.X - min.X) + (max.Y - min.Y) * (max.Y - min.Y) + (max.Z - min.Z) * (max.Z - min.Z)) / 2;
            if (radius <= 0)
                radius = 1;

            int shortSide = Math.Min(Size.Width, Size.Height);
            double fill = shortSide > 2 * margin ? (double)(shortSide - 2 * margin) / shortSide : 1;
            double aspect = Size.Height > 0 ? (double)Size.Width / Size.Height : 1;
            double halfAngle = Camera.HorizontalAngleOfView * Math.PI / 360;
            if (aspect > 1)
                halfAngle = Math.Atan(Math.Tan(halfAngle) / aspect);

            if (Camera.ProjectionMode == projectionType.Perspective)
                Camera.Distance = radius / (Math.Sin(halfAngle) * fill);
            else
                // The orthographic view spans Distance / ZoomFactor across its width.
                Camera.ZoomFactor = Camera.Distance * fill / (2 * radius * Math.Max(1, aspect));

            Camera.AdjustNearAndFarPlanes();
            Camera.UpdateMatrices();
        }

        /// <summary>
        /// Gets the workspace the viewport belongs to.
        /// </summary>
        internal Control.Workspace parent
        {
            get { return ParentWorkspace; }
        }

        internal Color ClearColor
        {
            get { return GetBackgroundColor(); }
        }

        internal Rectangle GetBounds()
        {
            return GetViewportRectangle();
        }

        internal ToolBar GetToolBar()
        {
            return ToolBar;
        }

        /// <summary>
        /// The camera never moves over time here: every change is applied at once.
        /// </summary>
        internal bool IsCameraAnimating()
        {
            return false;
        }

        /// <summary>
        /// Tells whether the control point is in the viewport and gives it in viewport pixels.
        /// </summary>
        internal bool ContainsScreenPoint(Point screenPoint, out Point viewportPoint)
        {
            viewportPoint = ScreenToViewport(screenPoint);
            return Contains(screenPoint);
        }

        /// <summary>
        /// Takes the location and size of the viewport from a view frame { x, y, width, height }.
        /// </summary>
        internal void SetViewFrame(int[] viewFrame)
        {
            Location = new Point(viewFrame[0], viewFrame[1]);
            Size = new Size(viewFrame[2], viewFrame[3]);
        }

        internal void SetViewFrame(Viewport source)
        {
            SetViewFrame(source.GetViewFrame());
        }

        /// <summary>
        /// Converts a control point to viewport pixels from the top left corner.
        /// </summary>
        internal void ViewportToVirtual(Point screenPoint, out Point viewportPoint)
        {
            viewportPoint = ScreenToViewport(screenPoint);
        }

        /// <summary>
        /// Converts a control point (y down) to viewport pixels from the bottom left corner (y up).
        /// </summary>
        internal void WindowToViewport(Point windowPoint, out Point viewportPoint)
        {
            viewportPoint = new Point(windowPoint.X - Location.X, Size.Height - (windowPoint.Y - Location.Y));
        }

        /// <summary>
        /// Gets the world point at viewport pixel (<paramref name="x"/>, <paramref name="y"/>) from the
        /// bottom left of <paramref name="viewFrame"/> and depth <paramref name="z"/> (0 near plane, 1 far
        /// plane): the inverse of <see cref="WorldToScreen(double, double, double)"/>.
        /// </summary>
        internal void GetWorldRay(int[] viewFrame, double x, double y, double z, out double worldX, out double worldY, out double worldZ)
        {
            double[] inverse = Invert(GetModelViewProjection());
            Point3D p = Unproject(inverse, 2 * x / viewFrame[2] - 1, 2 * y / viewFrame[3] - 1, 2 * z - 1);
            worldX = p.X;
            worldY = p.Y;
            worldZ = p.Z;
        }

        internal void ComputePickingRayVirtual(int[] viewFrame, double x, double y, double z, out double worldX, out double worldY, out double worldZ)
        {
            GetWorldRay(viewFrame, x, y, z, out worldX, out worldY, out worldZ);
        }

        /// <summary>
        /// Makes the point under viewport pixel (<paramref name="x"/>, <paramref name="y"/>), on the
        /// plane through the target, the center of rotation.
        /// </summary>
        internal void SetRotationCenterToCenterOfProjection(int x, int y)
        {
            Point3D center = ScreenToWorld(ViewportToScreen(new Point(x, y)));
            if (center != null)
                Camera.centerOfRotation = center;
        }

        /// <summary>
        /// Gets the six planes bounding what the camera sees (left, right, bottom, top, near, far),
        /// their normals pointing in.
        /// </summary>
        internal Plane[] GetFrustum(bool planarReflections)
        {
            double[] m = GetModelViewProjection();
            Plane[] planes = new Plane[6];

            for (int i = 0; i < 6; i++)
            {
                int row = i / 2;
                double sign = i % 2 == 0 ? 1 : -1;
                // Row r of the column-major matrix is m[r], m[r + 4], m[r + 8], m[r + 12].
                double a = m[3] + sign * m[row], b = m[7] + sign * m[row + 4], c = m[11] + sign * m[row + 8], d = m[15] + sign * m[row + 12];
                double length = Math.Sqrt(a * a + b * b + c * c);
                planes[i] = new Plane(new PlaneEquation(a / length, b / length, c / length, d / length));
            }

            return planes;
        }

        public void ZoomFitSelectedLeaves(int margin, Camera.perspectiveFitType perspectiveFitMode)
        {
            if (ParentWorkspace != null)
                ZoomFit(ParentWorkspace.Entities, true, false, perspectiveFitMode, false, true, margin, false, true, true);
        }

        public object Clone()
        {
            Viewport copy = (Viewport)MemberwiseClone();
            copy.Camera = (Camera)Camera.Clone();
            return copy;
        }

        /// <summary>
        /// Sets the point the next rotation turns about: the origin of the manipulator while it edits,
        /// else the point the rotate settings ask for (a given point, the point under the mouse on the
        /// plane through the target, or the point at the viewport center).
        /// </summary>
        internal void SetRotationCenter(Point mouseLocation, ObjectManipulator manipulator, rotationType rotationMode)
        {
            if (manipulator != null && manipulator.IsEditing() && manipulator.Transformation != null)
            {
                Camera.centerOfRotation = manipulator.Transformation * Point3D.Origin;
                return;
            }

            Point3D center;
            switch (Rotate != null ? Rotate.RotationCenter : rotationCenterType.ViewportCenter)
            {
                case rotationCenterType.Point:
                    center = Rotate.Center;
                    break;
                case rotationCenterType.CursorLocation:
                    center = ScreenToWorld(mouseLocation);
                    break;
                default:
                    center = ScreenToWorld(new Point(Location.X + Size.Width / 2, Location.Y + Size.Height / 2));
                    break;
            }

            if (center != null)
                Camera.centerOfRotation = center;
        }

        /// <summary>
        /// Gets the render context of the workspace (or environment), null before it has one.
        /// </summary>
        private Graphics.RenderContextBase RenderContext
        {
            get { return ParentWorkspace != null ? ParentWorkspace.RenderContext : ParentEnvironment?.renderContext; }
        }

        /// <summary>
        /// Makes the render context draw on this viewport, with depths from 0 to 1.
        /// </summary>
        internal void SetViewport()
        {
            SetViewport(0, 1);
        }

        /// <summary>
        /// Makes the render context draw on this viewport, with depths from <paramref name="minDepth"/>
        /// to <paramref name="maxDepth"/>.
        /// </summary>
        internal void SetViewport(float minDepth, float maxDepth)
        {
            RenderContext?.SetViewport(GetViewFrame(), minDepth, maxDepth);
        }

        /// <summary>
        /// Sets a projection in pixels of the viewport (origin at its bottom left corner) with no
        /// model view transformation, to draw on-screen items; <paramref name="setViewport"/> also
        /// makes the render context draw on this viewport with the given depths.
        /// </summary>
        internal void SetProjection2D(bool setViewport, bool isCurrentViewport, float minDepth, float maxDepth)
        {
            if (RenderContext == null)
                return;

            if (setViewport)
                SetViewport(minDepth, maxDepth);

            SetPixelProjection(minDepth, maxDepth);
        }

        internal void SetPixelProjection(float minDepth, float maxDepth)
        {
            Graphics.RenderContextBase renderContext = RenderContext;
            if (renderContext == null)
                return;

            renderContext.SetMatrices(Camera.myOrtho(renderContext, 0, Size.Width, 0, Size.Height, -1, 1), new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        }

        /// <summary>
        /// Sets the camera projection and model view on the render context; a non empty
        /// <paramref name="zoomRect"/> narrows the projection to that rectangle of the viewport.
        /// </summary>
        internal void SetTransform(int height, RectangleF zoomRect, bool updateCamera)
        {
            Graphics.RenderContextBase renderContext = RenderContext;
            double[] projection = GetProjection();

            if (renderContext != null && !zoomRect.IsEmpty)
                projection = Camera.ApplyPickMatrix(renderContext.ComputePickMatrix(zoomRect, Size, new int[] { 0, 0, Size.Width, Size.Height }), projection);

            Camera.UpdateMatrices();
            Camera.ProjectionMatrix = projection;

            renderContext?.SetMatrices(projection, Camera.ModelViewMatrix);
        }

        /// <summary>
        /// Gets the six planes (four sides, near, far) bounding what the camera sees through the
        /// control rectangle <paramref name="rect"/>, their normals pointing in, and the four lines of
        /// sight through its corners, from the near to the far plane.
        /// </summary>
        internal PlaneEquation[] CreateFrustumFromScreenRectangle(Rectangle rect, out Segment3D[] frustumLines)
        {
            double[] inverse = Invert(GetModelViewProjection());
            Point[] corners = { rect.Location, new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom), new Point(rect.Left, rect.Bottom) };
            Point3D[] near = new Point3D[4], far = new Point3D[4];
            frustumLines = new Segment3D[4];

            for (int i = 0; i < 4; i++)
            {
                Point p = ScreenToViewport(corners[i]);
                double ndcX = 2.0 * p.X / Size.Width - 1;
                double ndcY = 1 - 2.0 * p.Y / Size.Height;
                near[i] = Unproject(inverse, ndcX, ndcY, -1);
                far[i] = Unproject(inverse, ndcX, ndcY, 1);
                frustumLines[i] = new Segment3D(near[i], far[i]);
            }

            Point3D inside = new Point3D(0, 0, 0);
            for (int i = 0; i < 4; i++)
                inside = new Point3D(inside.X + (near[i].X + far[i].X) / 8, inside.Y + (near[i].Y + far[i].Y) / 8, inside.Z + (near[i].Z + far[i].Z) / 8);

            PlaneEquation[] planes = new PlaneEquation[6];
            for (int i = 0; i < 4; i++)
                planes[i] = PlaneFacing(near[i], far[i], near[(i + 1) % 4], inside);
            planes[4] = PlaneFacing(near[0], near[1], near[2], inside);
            planes[5] = PlaneFacing(far[0], far[1], far[2], inside);

            return planes;
        }

        /// <summary>
        /// Gets the plane through three points with its normal turned toward <paramref name="inside"/>.
        /// </summary>
        private static PlaneEquation PlaneFacing(Point3D a, Point3D b, Point3D c, Point3D inside)
        {
            Vector3D normal = Vector3D.Cross(new Vector3D(a, b), new Vector3D(a, c));
            normal.Normalize();
            PlaneEquation plane = new PlaneEquation(a, normal);

            return plane.ValueAt(inside) >= 0 ? plane : new PlaneEquation(a, -normal);
        }

        /// <summary>
        /// Occurs when labels of the viewport are picked.
        /// </summary>
        public event EventHandler LabelSelectionChanged;

        internal void FireLabelSelectionChanged(EventArgs e)
        {
            LabelSelectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Sets the whole camera projection and model view on the render context.
        /// </summary>
        internal void SetCameraMatrices(int height, bool updateCamera)
        {
            SetTransform(height, RectangleF.Empty, updateCamera);
        }

        /// <summary>
        /// Makes <paramref name="renderContext"/> draw on this viewport of the control (over the
        /// whole depth range) when <paramref name="setViewport"/> is true.
        /// </summary>
        internal void SetViewportMatrix(Rectangle clientRectangle, Graphics.RenderContextBase renderContext, bool setViewport)
        {
            if (setViewport)
                renderContext.SetViewport(GetViewFrame(), 0, 1);
        }

        /// <summary>
        /// Sets the pixel projection labels are drawn with, so they are picked where they are drawn.
        /// </summary>
        internal void SetupLabelSelectionMatrices(Rectangle clientRectangle)
        {
            SetPixelProjection(0f, 0.001f);
        }

        /// <summary>
        /// Sets the camera projection and model view of the view frame <paramref name="viewFrame"/>
        /// on the render context.
        /// </summary>
        internal void SetupModelViewProjection(int[] viewFrame)
        {
            SetCameraMatrices(viewFrame[3], true);
        }

        // What the Environment control asks of its viewports. The viewport keeps no graphics
        // objects of its own: the render context of the environment (or workspace) holds them.

        /// <summary>
        /// The environment the viewport is shown in, null while it is in none.
        /// </summary>
        internal Environment ParentEnvironment { get; set; }

        /// <summary>
        /// Gets the world length one pixel of the viewport spans at the camera target.
        /// </summary>
        internal float WorldPerPixel
        {
            get
            {
                if (Size.Width <= 0 || Size.Height <= 0)
                    return 1;

                double worldWidth = Camera.ProjectionMode == projectionType.Perspective
                    ? 2 * Camera.Distance * Math.Tan(Camera.HorizontalAngleOfView * Math.PI / 360)
                    : Camera.Distance / Camera.ZoomFactor;

                return (float)(worldWidth / Size.Width);
            }
        }

        /// <summary>
        /// Gets the name the log shows for the viewport: its rectangle in the control.
        /// </summary>
        internal string GetName()
        {
            return GetType().Name + " " + GetViewportRectangle();
        }

        /// <summary>
        /// Called as the control gets its window: the background texture made on a render context
        /// before is gone with it, and is built again when the navigation symbols are compiled.
        /// </summary>
        internal void CreateRenderContext(EventArgs e)
        {
            backgroundTexture = null;
        }

        /// <summary>
        /// Builds the graphics of the viewport on the current render context: the background
        /// texture. The icons are drawn without compiled graphics, so <paramref name="texture"/>
        /// (the control's default texture) is not needed by them.
        /// </summary>
        internal void CompileNavigationSymbol(Graphics.TextureBase texture)
        {
            CompileBackground();
        }

        /// <summary>
        /// Sets the view frame of the viewport on <paramref name="renderContext"/> and its camera
        /// matrices, for a control <paramref name="height"/> pixels high.
        /// </summary>
        internal void InitViewCube(int height, Graphics.RenderContextBase renderContext, bool updateCamera)
        {
            SetViewportMatrix(GetViewportRectangle(), renderContext, true);
            SetCameraMatrices(height, updateCamera);
        }

        /// <summary>
        /// Brings the on-screen icons up to the camera.
        /// </summary>
        internal void UpdateViewCube()
        {
            UpdateIcons();
        }

        /// <summary>
        /// Fits the near and far planes of the camera to the box of <paramref name="entities"/>
        /// (only the selected ones with <paramref name="selectedOnly"/>, only the visible ones with
        /// <paramref name="visibleOnly"/>); with <paramref name="overrideSceneExtents"/> the box of
        /// the bounding box settings stands for the scene's.
        /// </summary>
        internal void UpdateExtents(IList<Entity> entities, bool selectedOnly, bool visibleOnly, bool overrideSceneExtents)
        {
            Point3D min = null, max = null;

            if (overrideSceneExtents && ParentEnvironment != null)
            {
                min = ParentEnvironment.BoundingBox.Min;
                max = ParentEnvironment.BoundingBox.Max;
            }
            else
            {
                foreach (Entity entity in entities)
                {
                    if (selectedOnly && !entity.Selected || visibleOnly && !entity.Visible || entity.BoxMin == null || entity.BoxMax == null)
                        continue;

                    min = min == null ? entity.BoxMin : new Point3D(Math.Min(min.X, entity.BoxMin.X), Math.Min(min.Y, entity.BoxMin.Y), Math.Min(min.Z, entity.BoxMin.Z));
                    max = max == null ? entity.BoxMax : new Point3D(Math.Max(max.X, entity.BoxMax.X), Math.Max(max.Y, entity.BoxMax.Y), Math.Max(max.Z, entity.BoxMax.Z));
                }
            }

            if (min == null || max == null)
            {
                SetNearAndFarPlanes(null);
                return;
            }

            SetNearAndFarPlanes(Utility.GetBoundingBoxCorners(min, max));
        }

        /// <summary>
        /// Frees the graphics resources of the labels of the viewport, before its render context goes.
        /// </summary>
        internal void ReleaseKernelResources()
        {
            foreach (Control.Labels.Label label in Labels)
                label.Dispose();
        }

        /// <summary>
        /// Sets the camera projection and model view for the current size of the viewport.
        /// </summary>
        internal void UpdateViewport()
        {
            SetCameraMatrices(Size.Height, true);
        }

        /// <summary>
        /// Scales the on-screen items of the viewport to the DPI of the screen.
        /// </summary>
        internal void ScaleForDPI()
        {
            if (ViewCubeIcon != null)
                ViewCubeIcon.Size = UtilityEx.ScaleForDpi(ViewCubeIcon.Size, Utility.GetScalingLevel());
        }

        /// <summary>
        /// Renders the viewport as the environment paints it into a bitmap of <paramref name="bitmapSize"/>;
        /// without <paramref name="drawBackground"/> the background color is made transparent.
        /// </summary>
        internal Bitmap RenderToBitmap(Size bitmapSize, double lineWeightFactor, bool drawBackground, bool hdwAcceleration)
        {
            Bitmap result = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            if (ParentEnvironment == null || ParentEnvironment.Width <= 0 || ParentEnvironment.Height <= 0)
                return result;

            using (Bitmap control = new Bitmap(ParentEnvironment.Width, ParentEnvironment.Height))
            {
                ParentEnvironment.DrawToBitmap(control, new Rectangle(Point.Empty, control.Size));
                if (!drawBackground)
                    control.MakeTransparent(GetBackgroundColor());

                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
                    g.DrawImage(control, new Rectangle(Point.Empty, bitmapSize), GetViewportRectangle(), GraphicsUnit.Pixel);
            }

            return result;
        }

        /// <summary>
        /// Copies the viewport to the clipboard, <paramref name="drawScale"/> times its size.
        /// </summary>
        internal void CopyToClipboardRaster(float drawScale, double lineWeightFactor, bool drawBackground, bool hdwAcceleration)
        {
            Size bitmapSize = new Size((int)(Size.Width * drawScale), (int)(Size.Height * drawScale));
            using (Bitmap bitmap = RenderToBitmap(bitmapSize, lineWeightFactor, drawBackground, hdwAcceleration))
                System.Windows.Forms.Clipboard.SetImage(bitmap);
        }
    }
}
