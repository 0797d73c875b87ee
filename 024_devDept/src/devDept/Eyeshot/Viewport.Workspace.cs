using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The members of the viewport the workspace calls for keyboard navigation, graphics resources,
    /// selection frustums and captures.
    /// </summary>
    public partial class Viewport
    {
        /// <summary>
        /// Gets the index of the viewport in its workspace, -1 when it has none.
        /// </summary>
        internal int Id
        {
            get { return ParentWorkspace == null ? -1 : ParentWorkspace.Viewports.IndexOf(this); }
        }

        /// <summary>
        /// Gets or sets the size in pixels of the vertices drawn when <see cref="ShowVertices"/> is on.
        /// </summary>
        public int VertexSize { get; set; } = 4;

        /// <summary>
        /// Gets or sets the thinnest line width, in pixels, an entity is tested with in a selection.
        /// </summary>
        internal float MinimumLineWidth { get; set; } = 1f;

        /// <summary>
        /// Gets the direction, in camera axes (x right, y up, z forward), of the last keyboard
        /// navigation step; zero when no navigation key is down.
        /// </summary>
        internal Vector3D KeyboardMotionDirection { get; private set; } = new Vector3D(0, 0, 0);

        /// <summary>
        /// Moves the camera one step along the navigation keys that are down, by
        /// <see cref="NavigationSettings.Speed"/> times <paramref name="factor"/>, keeping the
        /// target inside the navigation limits.
        /// </summary>
        internal void NavigationKeyDown(Control.Workspace workspace, ModifierKeyState keys, MouseInputState mouse, double factor)
        {
            ShortcutKeysSettings shortcuts = workspace.ShortcutKeys;
            double x = 0, y = 0, z = 0;

            if (keys.IsKeyDown(shortcuts.NavigationForward)) z += 1;
            if (keys.IsKeyDown(shortcuts.NavigationBackward)) z -= 1;
            if (keys.IsKeyDown(shortcuts.NavigationRight)) x += 1;
            if (keys.IsKeyDown(shortcuts.NavigationLeft)) x -= 1;
            if (keys.IsKeyDown(shortcuts.NavigationUp)) y += 1;
            if (keys.IsKeyDown(shortcuts.NavigationDown)) y -= 1;

            KeyboardMotionDirection = new Vector3D(x, y, z);

            if (KeyboardMotionDirection.LengthSquared == 0)
                return;

            Camera.GetFrame(out _, out Vector3D xAxis, out Vector3D yAxis, out Vector3D zAxis);

            // The camera z axis points back, away from the target.
            double step = Navigation.Speed * factor;
            Point3D target = Camera.Target;
            double tx = target.X + (xAxis.X * x + yAxis.X * y - zAxis.X * z) * step;
            double ty = target.Y + (xAxis.Y * x + yAxis.Y * y - zAxis.Y * z) * step;
            double tz = target.Z + (xAxis.Z * x + yAxis.Z * y - zAxis.Z * z) * step;

            Point3D min = Navigation.Min, max = Navigation.Max;
            if (min != null && max != null)
            {
                tx = System.Math.Min(System.Math.Max(tx, min.X), max.X);
                ty = System.Math.Min(System.Math.Max(ty, min.Y), max.Y);
                tz = System.Math.Min(System.Math.Max(tz, min.Z), max.Z);
            }

            Camera.Target = new Point3D(tx, ty, tz);
            Camera.UpdateMatrices();
        }

        /// <summary>
        /// With rotation disabled, a rotate action cannot stand: it is turned back to none.
        /// </summary>
        internal void FixIfNoRotationEnabled(bool actionActive)
        {
            if (actionActive && !Rotate.Enabled && ParentWorkspace != null && ParentWorkspace.ActionMode == actionType.Rotate)
                ParentWorkspace.ActionMode = actionType.None;
        }

        /// <summary>
        /// Hides the grids of the viewport.
        /// </summary>
        internal void DisableGrid()
        {
            if (Grids == null)
                return;

            foreach (Grid grid in Grids)
            {
                if (grid != null)
                    grid.Visible = false;
            }
        }

        /// <summary>
        /// Gets the planes entities are culled against when the scene is drawn.
        /// </summary>
        internal Plane[] GetFrustumCulling(bool allLayers)
        {
            return GetFrustum(false);
        }

        /// <summary>
        /// Applies the camera settings: near and far planes and matrices. <paramref name="compile"/>
        /// also drops the captured selection image, taken with the old camera.
        /// </summary>
        internal bool SetPropertiesToCameraAndLights(bool compile)
        {
            if (Camera == null)
                return false;

            Camera.InvalidateZRange(compile);
            Camera.UpdateMatrices();
            return true;
        }

        /// <summary>
        /// Releases the textures of the legends.
        /// </summary>
        internal void FreeGraphicsResources()
        {
            if (Legends == null)
                return;

            foreach (var legend in Legends)
                legend?.ReleaseTextures();
        }

        /// <summary>
        /// The legends build their textures again on their next draw; here the camera is brought up to date.
        /// </summary>
        internal void InitializeGraphicsResources()
        {
            SetPropertiesToCameraAndLights(true);
        }

        /// <summary>
        /// Renders the workspace scene into a square bitmap of <paramref name="size"/> pixels. The
        /// logo mark drawn in <paramref name="logoColor"/> has no image here, so it is left out.
        /// </summary>
        internal Bitmap CaptureScene(int size, Color logoColor)
        {
            return ParentWorkspace.RenderToBitmap(new Size(size, size), true);
        }

        /// <summary>
        /// Renders the viewport to a bitmap, <paramref name="drawScaleFactor"/> times its size, and
        /// saves it to <paramref name="filePath"/> in <paramref name="format"/>.
        /// </summary>
        internal void WriteToFileRaster(float drawScaleFactor, float lineWeightFactor, string filePath, ImageFormat format, bool drawBackground, bool hdwAcceleration)
        {
            using (Bitmap bitmap = RenderToBitmap(drawScaleFactor, lineWeightFactor, drawBackground, hdwAcceleration))
                bitmap.Save(filePath, format);
        }

        /// <summary>
        /// Converts a point in viewport pixels from the bottom left corner (y up) to a point of
        /// the control (y down).
        /// </summary>
        internal Point Port2CtrlRect(Point viewportPoint)
        {
            return new Point(Location.X + viewportPoint.X, Location.Y + Size.Height - viewportPoint.Y);
        }

        /// <summary>
        /// Renders the viewport into a bitmap <paramref name="drawScaleFactor"/> times its size.
        /// </summary>
        internal Bitmap RenderToBitmap(float drawScaleFactor, float lineWeightFactor, bool drawBackground, bool hdwAcceleration)
        {
            return RenderToBitmap(new Size((int)(Size.Width * drawScaleFactor), (int)(Size.Height * drawScaleFactor)), lineWeightFactor, drawBackground, hdwAcceleration);
        }

        /// <summary>
        /// Renders the part <paramref name="rectangle"/> of the viewport (its pixels, from the top
        /// left corner) into a bitmap <paramref name="drawScaleFactor"/> times its size.
        /// </summary>
        internal Bitmap RenderToBitmap(RectangleF rectangle, float drawScaleFactor, float lineWeightFactor, bool drawBackground, bool hdwAcceleration)
        {
            return RenderToBitmap(rectangle, new Size((int)(rectangle.Width * drawScaleFactor), (int)(rectangle.Height * drawScaleFactor)), lineWeightFactor, drawBackground, hdwAcceleration, false);
        }

        /// <summary>
        /// Renders the part <paramref name="rectangle"/> of the viewport (the whole viewport when it
        /// is empty) into a bitmap of <paramref name="bitmapSize"/>.
        /// </summary>
        internal Bitmap RenderToBitmap(RectangleF rectangle, Size bitmapSize, float lineWeightFactor, bool drawBackground, bool hdwAcceleration, bool flipY)
        {
            if (rectangle.IsEmpty)
                rectangle = new RectangleF(0, 0, Size.Width, Size.Height);

            Bitmap result = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            using (Bitmap whole = RenderToBitmap(Size, lineWeightFactor, drawBackground, hdwAcceleration))
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
                g.DrawImage(whole, new RectangleF(0, 0, bitmapSize.Width, bitmapSize.Height), rectangle, GraphicsUnit.Pixel);

            if (flipY)
                result.RotateFlip(RotateFlipType.RotateNoneFlipY);

            return result;
        }

        /// <summary>
        /// Renders the part <paramref name="rectangle"/> of the viewport and loads it into
        /// <paramref name="texture"/>, for drawing elsewhere.
        /// </summary>
        internal void StartDrawToBufferExternalTextureWithRect(Graphics.TextureBase texture, Rectangle rectangle, float lineWeightFactor, bool hdwAcceleration, bool drawBackground, bool flipY)
        {
            using (Bitmap bitmap = RenderToBitmap(rectangle, rectangle.Size, lineWeightFactor, drawBackground, hdwAcceleration, flipY))
                texture.Load(RenderContext, bitmap, Graphics.textureFilteringFunctionType.Linear, Graphics.textureFilteringFunctionType.Linear, false, false, false, false);
        }

        /// <summary>
        /// The manipulator whose handles the text selection pass draws in false colors; null while
        /// there is none, and then that pass draws nothing.
        /// </summary>
        internal ObjectManipulator ScreenToWorldMap { get; set; }

        // The false colors on screen when the front layer of vertices was captured, 32 bit BGRA rows.
        private byte[] frontLayerColors;
        private Rectangle frontLayerRectangle;

        /// <summary>
        /// Reads the false colors the viewport shows now, the part of it inside a control
        /// <paramref name="height"/> pixels high, for <see cref="GetVisibleFalseColors"/>.
        /// </summary>
        internal void CaptureFalseColors(int height)
        {
            frontLayerRectangle = new Rectangle(Location, new Size(Size.Width, Math.Max(0, Math.Min(Size.Height, height - Location.Y))));
            frontLayerColors = Camera.ZBufferData.CaptureBackbuffer(RenderContext, this, Id, null, false, null, false, null, frontLayerRectangle, false, out _, out _, false);
        }

        /// <summary>
        /// Gets the items of the last selection image of viewport <paramref name="viewportIndex"/>
        /// whose false colors were on screen at the last <see cref="CaptureFalseColors"/>, only the
        /// selectable ones when <paramref name="selectableOnly"/>.
        /// </summary>
        internal Dictionary<int, SelectedItem> GetVisibleFalseColors(int viewportIndex, bool selectableOnly)
        {
            Dictionary<int, SelectedItem> visible = new Dictionary<int, SelectedItem>();
            Viewport vp = ParentWorkspace != null && viewportIndex < ParentWorkspace.Viewports.Count ? ParentWorkspace.Viewports[viewportIndex] : this;
            System.Collections.IDictionary map = vp.Camera.ZBufferData.SelectionImage.IdItemsMap;
            if (frontLayerColors == null || map == null)
                return visible;

            int[] ids = RenderContext.GetEntityIndicesFromBmp(new Rectangle(Point.Empty, frontLayerRectangle.Size), false, frontLayerColors, 4, frontLayerRectangle.Width * 4);
            if (ids == null)
                return visible;

            foreach (int id in ids)
            {
                if (map[id] is SelectedItem item && (!selectableOnly || !(item.Item is Entities.Entity ent) || ent.Selectable))
                    visible[id] = item;
            }

            return visible;
        }

        /// <summary>
        /// Puts the near and far planes of the camera around its target again, after the camera
        /// matrices were set.
        /// </summary>
        internal void UpdateBounds()
        {
            Camera.AdjustNearAndFarPlanes();
        }
    }
}
