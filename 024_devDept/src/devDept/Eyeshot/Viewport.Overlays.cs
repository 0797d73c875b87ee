using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The viewport's histogram and scale bar, its label switches and the drawing steps the
    /// workspace runs on it: camera set-up, background, grids, reflection textures, clip distances.
    /// </summary>
    public partial class Viewport
    {
        private ScaleBar _scaleBar;

        /// <summary>
        /// A viewport with every setting given, in the order its designer converter writes them.
        /// </summary>
        public Viewport(Point location, Size size, BackgroundSettings background, Camera camera, ToolBar[] toolBars, Legend[] legends, Histogram histogram,
            displayType displayMode, bool showLabels, bool showVertices, bool showVertexIndices, Grid[] grids, OriginSymbol[] originSymbols, bool sortLabels,
            RotateSettings rotate, ZoomSettings zoom, PanSettings pan, NavigationSettings navigation, CoordinateSystemIcon coordinateSystemIcon,
            ViewCubeIcon viewCubeIcon, viewType initialView, ScaleBar scaleBar) : this()
        {
            Location = location;
            Size = size;
            Background = background;
            Camera = camera;
            ToolBars = toolBars;
            Legends = legends;
            Histogram = histogram;
            DisplayMode = displayMode;
            ShowLabels = showLabels;
            ShowVertices = showVertices;
            ShowVertexIndices = showVertexIndices;
            Grids = grids;
            OriginSymbols = originSymbols;
            SortLabels = sortLabels;
            Rotate = rotate;
            Zoom = zoom;
            Pan = pan;
            Navigation = navigation;
            CoordinateSystemIcon = coordinateSystemIcon;
            ViewCubeIcon = viewCubeIcon;
            InitialView = initialView;
            ScaleBar = scaleBar;
        }

        /// <summary>
        /// Gets or sets the scale bar drawn on the viewport, null for none.
        /// </summary>
        public ScaleBar ScaleBar
        {
            get { return _scaleBar; }
            set
            {
                _scaleBar = value;
                if (value != null)
                    value.Owner = this;
            }
        }

        /// <summary>
        /// Gets or sets whether the labels are shown.
        /// </summary>
        public bool ShowLabels { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the labels are sorted by depth before they are drawn.
        /// </summary>
        public bool SortLabels { get; set; }

        /// <summary>
        /// Gets the world length one pixel of the viewport spans at the camera target, across
        /// the screen.
        /// </summary>
        internal double GetWorldSizeOfPixel()
        {
            double[] m = GetModelViewProjection();
            Point3D target = Camera.Target;
            double cz = m[2] * target.X + m[6] * target.Y + m[10] * target.Z + m[14];
            double cw = m[3] * target.X + m[7] * target.Y + m[11] * target.Z + m[15];
            double[] inverse = Invert(m);
            Point3D left = Unproject(inverse, -1, 0, cz / cw);
            Point3D right = Unproject(inverse, 1, 0, cz / cw);

            return Size.Width > 0 ? left.DistanceTo(right) / Size.Width : 0;
        }

        private double[] iconsRotation;
        private projectionType iconsProjection;
        private TextureBase backgroundTexture;
        private TextureBase reflectionTexture;

        /// <summary>
        /// Gets the camera a viewport that has none gets.
        /// </summary>
        internal static Camera CreateDefaultCameraForViewport()
        {
            return new Camera();
        }

        /// <summary>
        /// Hands the camera this viewport; <paramref name="updateMatrices"/> also recomputes its
        /// model view and its projection for the viewport size.
        /// </summary>
        internal void SetupViewportCamera(int height, bool updateMatrices)
        {
            Camera.viewport = this;

            if (updateMatrices)
            {
                Camera.UpdateMatrices();
                Camera.ProjectionMatrix = GetProjection();
            }
        }

        /// <summary>
        /// Gets the camera projection for the viewport size.
        /// </summary>
        internal double[] GetProjectionMatrix()
        {
            return GetProjection();
        }

        /// <summary>
        /// Tells whether the camera turned or changed projection since the last call, which the
        /// on-screen icons (view cube, coordinate system icon) follow.
        /// </summary>
        internal bool UpdateIcons()
        {
            Quaternion q = Camera.Rotation;
            double[] rotation = q == null ? null : new[] { q.X, q.Y, q.Z, q.W };
            bool changed = !SameValues(rotation, iconsRotation) || Camera.ProjectionMode != iconsProjection;

            iconsRotation = rotation;
            iconsProjection = Camera.ProjectionMode;

            return changed;
        }

        internal static bool SameValues(double[] a, double[] b)
        {
            if (a == null || b == null)
                return a == b;

            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;

            return true;
        }

        /// <summary>
        /// Rebuilds the texture of the background image for the current render context.
        /// </summary>
        internal void CompileBackground()
        {
            backgroundTexture?.Dispose();
            backgroundTexture = null;

            if (RenderContext != null && Background != null && Background.Image != null)
            {
                using (Bitmap image = new Bitmap(Background.Image))
                {
                    // Texture rows go bottom up, bitmap rows top down.
                    image.RotateFlip(RotateFlipType.RotateNoneFlipY);
                    backgroundTexture = RenderContext.CreateTexture2D(image);
                }
            }
        }

        /// <summary>
        /// Fills the viewport with its background: <paramref name="backColor"/> when it has no
        /// background settings, else the image or two bands, the bottom color up to the
        /// intermediate color position and the top color above it. In the reflection pass (<paramref name="planarReflections"/>) the
        /// background is laid over at <paramref name="reflectionsIntensity"/>.
        /// </summary>
        internal void DrawBackground(RenderContextBase renderContext, int height, RectangleF zoomRect, bool planarReflections, float reflectionsIntensity, Color backColor, bool forSelection)
        {
            if (Background == null)
            {
                renderContext.ClearColor(backColor);
                return;
            }

            SetViewport();
            SetPixelProjection(0, 1);

            byte alpha = planarReflections ? (byte)(255 * (1 - reflectionsIntensity)) : (byte)255;

            renderContext.PushDepthStencilState();
            renderContext.SetState(depthStencilStateType.DepthTestOff);

            if (backgroundTexture != null)
            {
                renderContext.SetShader(shaderType.Texture2DNoLights);
                renderContext.DrawQuadWithTextures(backgroundTexture, new float[] { 0, 0, 1, 0, 1, 1, 0, 1 }, alpha, new RectangleF(0, 0, Size.Width, Size.Height));
            }
            else
            {
                renderContext.SetShader(shaderType.NoLights);

                float middle = (float)(Size.Height * Background.IntermediateColorPosition);
                renderContext.SetColorWireframe(Color.FromArgb(alpha, Background.BottomColor));
                renderContext.DrawQuad(new RectangleF(0, 0, Size.Width, middle));
                renderContext.SetColorWireframe(Color.FromArgb(alpha, Background.TopColor));
                renderContext.DrawQuad(new RectangleF(0, middle, Size.Width, Size.Height - middle));
            }

            renderContext.PopDepthStencilState();
            SetCameraMatrices(height, false);
        }

        /// <summary>
        /// Draws the visible grids lying on the XY plane or, for <see cref="Grid.GridPlane.WallxZ"/>,
        /// all the visible grids.
        /// </summary>
        internal void DrawGrid(Grid.GridPlane plane, bool planarReflections, int height)
        {
            RenderContextBase renderContext = RenderContext;
            if (renderContext == null || Grids == null)
                return;

            renderContext.SetShader(shaderType.NoLights);

            foreach (Grid grid in Grids)
            {
                if (grid == null || !grid.Visible || grid.Step <= 0)
                    continue;

                if (plane == Grid.GridPlane.XY && grid.Plane != null && System.Math.Abs(System.Math.Abs(grid.Plane.AxisZ.Z) - 1) > 1e-9)
                    continue;

                grid.Draw(renderContext);
            }
        }

        /// <summary>
        /// Sets the near and far planes so that the points (the corners of the scene box) lie
        /// between them; with no points the planes go back around the target.
        /// </summary>
        internal void UpdateGLClipDistances(IList<Point3D> points)
        {
            if (points == null || points.Count == 0)
            {
                Camera.AdjustNearAndFarPlanes();
                return;
            }

            Camera.UpdateMatrices();
            double[] m = Camera.ModelViewMatrix;
            double nearest = double.MaxValue, farthest = double.MinValue;

            foreach (Point3D p in points)
            {
                // Distance in front of the camera: minus the camera space z.
                double depth = -(m[2] * p.X + m[6] * p.Y + m[10] * p.Z + m[14]);
                nearest = System.Math.Min(nearest, depth);
                farthest = System.Math.Max(farthest, depth);
            }

            double margin = (farthest - nearest) * 0.01 + 1e-6;
            double minNear = Camera.Distance * Camera.NearPlaneDistanceFactor;

            Camera.Near = System.Math.Max(nearest - margin, Camera.ProjectionMode == projectionType.Perspective ? minNear : nearest - margin);
            Camera.Far = System.Math.Max(farthest + margin, Camera.Near + margin);
        }

        /// <summary>
        /// Sets the near and far planes around the scene box and the camera matrices on
        /// <paramref name="renderContext"/>, for the eye <paramref name="eyePos"/>.
        /// </summary>
        internal void SetupModelViewMatrix(RenderContextBase renderContext, bool planarReflections, Point3D sceneMin, Point3D sceneMax, int entityCount, int height, Environment.CameraEyePosType eyePos)
        {
            if (entityCount > 0 && sceneMin.X <= sceneMax.X)
            {
                List<Point3D> corners = new List<Point3D>(8);
                for (int i = 0; i < 8; i++)
                    corners.Add(new Point3D((i & 1) == 0 ? sceneMin.X : sceneMax.X, (i & 2) == 0 ? sceneMin.Y : sceneMax.Y, (i & 4) == 0 ? sceneMin.Z : sceneMax.Z));

                UpdateGLClipDistances(corners);
            }

            SetupViewportCamera(height, true);
            Camera.SetupModelViewProjection(RectangleF.Empty, true, false, planarReflections, eyePos, false);
        }

        /// <summary>
        /// Makes the render targets of the planar reflections for this viewport.
        /// </summary>
        internal void CreateReflectionTextures()
        {
            CleanUpReflectionTextures();

            if (RenderContext != null && RenderContext.ReflectionsSupported)
                reflectionTexture = RenderContext.CreateTexture2D();
        }

        internal void CleanUpReflectionTextures()
        {
            reflectionTexture?.Dispose();
            reflectionTexture = null;
        }

        /// <summary>
        /// Hands over the shaders this viewport made for its reflections (Direct3D), for the render
        /// context to free; the viewport keeps none.
        /// </summary>
        internal Dictionary<shaderType, IShaderTechnique> DisposeReflectionShaders()
        {
            Dictionary<shaderType, IShaderTechnique> shaders = reflectionShaders;
            reflectionShaders = null;
            return shaders;
        }

        /// <summary>
        /// Gets a PNG of <paramref name="size"/> pixels a side showing the scene of this (active)
        /// viewport, fitted and centered on <paramref name="backgroundColor"/>.
        /// </summary>
        internal byte[] GetThumbnailBytes(int size, Color backgroundColor)
        {
            double scale = (double)size / System.Math.Max(1, System.Math.Max(Size.Width, Size.Height));
            Size sceneSize = new Size(System.Math.Max(1, (int)(Size.Width * scale)), System.Math.Max(1, (int)(Size.Height * scale)));

            using (Bitmap scene = ParentWorkspace.RenderToBitmap(sceneSize, false))
            using (Bitmap thumbnail = new Bitmap(size, size))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(thumbnail))
                {
                    g.Clear(backgroundColor);
                    g.DrawImage(scene, (size - sceneSize.Width) / 2, (size - sceneSize.Height) / 2, sceneSize.Width, sceneSize.Height);
                }

                return thumbnail.ToByteArray();
            }
        }
    }
}
