using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The viewport's labels and the marks drawn over its scene: the rotation center, the
    /// selection marquee and the camera animation wheel.
    /// </summary>
    public partial class Viewport
    {
        /// <summary>
        /// Gets or sets the display mode the origin symbols and the object manipulator (the virtual
        /// tripod) are drawn with, whatever the viewport's own display mode.
        /// </summary>
        public displayType VirtualTripodDisplayMode { get; set; } = displayType.Shaded;

        /// <summary>
        /// Gets or sets the rectangle drawn while a box selection is dragged; null for none.
        /// </summary>
        public SelectionMarquee SelectionMarquee { get; set; }

        /// <summary>
        /// The wheel drawn while the camera animates; null until an animation shows one.
        /// </summary>
        internal CameraAnimationWheelIcon cameraAnimationWheelIcon;

        /// <summary>
        /// Screen positions of the labels (pixels from the bottom left of the viewport), made by
        /// <see cref="UpdateLabelsScreenPosition"/>.
        /// </summary>
        private readonly Dictionary<Label, PointF> labelsScreenPosition = new Dictionary<Label, PointF>();

        /// <summary>
        /// Projects the position of every label on the viewport <paramref name="viewFrame"/>
        /// { x, y, width, height }; labels behind the camera get no position.
        /// </summary>
        internal void UpdateLabelsScreenPosition(int[] viewFrame)
        {
            labelsScreenPosition.Clear();

            if (Labels == null || !ShowLabels)
                return;

            foreach (Label label in Labels)
            {
                Point3D p = WorldToScreen(label.Position);
                if (p.Z < 0 || p.Z > 1)
                    continue;

                labelsScreenPosition[label] = new PointF((float)p.X * viewFrame[2] / System.Math.Max(Size.Width, 1), (float)p.Y * viewFrame[3] / System.Math.Max(Size.Height, 1));
            }
        }

        /// <summary>
        /// Draws the visible labels at the positions found by <see cref="UpdateLabelsScreenPosition"/>,
        /// their images built at <paramref name="drawScale"/>.
        /// </summary>
        internal void DrawLabels(RenderContextBase renderContext, float drawScale)
        {
            foreach (KeyValuePair<Label, PointF> pair in labelsScreenPosition)
            {
                if (!pair.Key.Visible)
                    continue;

                if (pair.Key is TextOnly textOnly)
                {
                    textOnly.BuildImage(drawScale);
                    if (textOnly.Image != null)
                        OverlayImage.DrawBitmap(renderContext, textOnly.Image, pair.Value.X, pair.Value.Y);
                }
            }
        }

        /// <summary>
        /// Draws <paramref name="texture"/> centered on the camera's center of rotation, in pixels.
        /// </summary>
        internal void DrawRotationCenterIcon(RenderContextBase renderContext, ShaderParameters shaderParams, TextureBase texture)
        {
            if (texture == null || Camera.centerOfRotation == null)
                return;

            Point3D center = WorldToScreen(Camera.centerOfRotation);
            Size size = texture.BitmapSize;

            renderContext.PushMatrices();
            SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(shaderType.Texture2DNoLights, shaderParams);
            renderContext.DrawQuadWithTextures(texture, new float[] { 0, 0, 1, 0, 1, 1, 0, 1 }, 255,
                new RectangleF((float)center.X - size.Width / 2f, (float)center.Y - size.Height / 2f, size.Width, size.Height));
            renderContext.PopMatrices();
        }

        /// <summary>
        /// Draws the workspace border over the viewport: a one pixel frame in the color of
        /// <paramref name="borderColor"/> (a 1x1 image) when <paramref name="visible"/>, and the
        /// rounded corner images (upper left, upper right, lower left, lower right) when
        /// <paramref name="cornerRadius"/> is above zero.
        /// </summary>
        internal void SetScalebar(int cornerRadius, bool visible, Bitmap borderColor, Bitmap upperLeft, Bitmap upperRight, Bitmap lowerLeft, Bitmap lowerRight)
        {
            RenderContextBase renderContext = RenderContext;
            if (renderContext == null)
                return;

            renderContext.PushMatrices();
            SetProjection2D(true, true, 0f, 0.001f);

            int w = Size.Width, h = Size.Height;

            if (visible && borderColor != null)
            {
                renderContext.SetShader(shaderType.NoLights);
                renderContext.SetColorWireframe(borderColor.GetPixel(0, 0));
                renderContext.DrawLineLoop(new[] { new Point3D(0.5, 0.5, 0), new Point3D(w - 0.5, 0.5, 0), new Point3D(w - 0.5, h - 0.5, 0), new Point3D(0.5, h - 0.5, 0) });
            }

            if (cornerRadius > 0)
            {
                // Pixel rows grow upwards here, so the upper corners sit at h - cornerRadius.
                if (upperLeft != null) OverlayImage.DrawBitmap(renderContext, upperLeft, 0, h - cornerRadius);
                if (upperRight != null) OverlayImage.DrawBitmap(renderContext, upperRight, w - cornerRadius, h - cornerRadius);
                if (lowerLeft != null) OverlayImage.DrawBitmap(renderContext, lowerLeft, 0, 0);
                if (lowerRight != null) OverlayImage.DrawBitmap(renderContext, lowerRight, w - cornerRadius, 0);
            }

            renderContext.PopMatrices();
        }
    
        /// <summary>
        /// Gives this viewport (a clone) origin symbols of its own, copies of those of the active
        /// viewport of <paramref name="workspace"/>, so that showing or hiding them here leaves the
        /// workspace's as they are.
        /// </summary>
        internal void SetOriginSymbol(Control.Workspace workspace)
        {
            Viewport source = workspace.ActiveViewport;
            OriginSymbol[] sources = source.OriginSymbols ?? new OriginSymbol[0];
            OriginSymbols = System.Array.ConvertAll(sources, CopyOf);

            int index = System.Array.IndexOf(sources, source.OriginSymbol);
            OriginSymbol = index >= 0 ? OriginSymbols[index] : source.OriginSymbol != null ? CopyOf(source.OriginSymbol) : null;
        }

        private static OriginSymbol CopyOf(OriginSymbol o)
        {
            return new OriginSymbol(o.Size, o.StyleMode, o.LabelFont, o.LabelFillColor, o.XAxisLabelTextColor, o.YAxisLabelTextColor, o.ZAxisLabelTextColor,
                o.XText, o.YText, o.ZText, o.JustifyText, o.Visible, o.Transformation, o.Lighting);
        }
}
}
