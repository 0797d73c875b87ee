using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// How the workspace places the coordinate system icon and draws its labels.
    /// </summary>
    public partial class CoordinateSystemIcon
    {
        /// <summary>
        /// The icon center in viewport pixels and its axes turned by the camera, in pixels, set by
        /// <see cref="SetModelView"/>.
        /// </summary>
        private PointF center;
        private Vector3D[] screenAxes;

        /// <summary>
        /// Places the icon at its corner of the viewport of <paramref name="data"/> and turns its
        /// axes with the camera.
        /// </summary>
        internal void SetModelView(Control.Workspace.DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;
            float size = Size * data.DrawScale;
            center = OverlayImage.CornerCenter(viewport, Position, size);
            Transformation t = Transformation ?? new Identity();
            screenAxes = new Vector3D[3];
            Vector3D[] axes = { Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ };
            for (int i = 0; i < 3; i++)
            {
                Vector3D eye = OverlayImage.ToEye(viewport.Camera, t * axes[i]);
                screenAxes[i] = new Vector3D(eye.X * size / 2, eye.Y * size / 2, 0);
            }
        }

        /// <summary>
        /// Draws the origin text at the icon center and the axis texts at the ends of the axes set
        /// by <see cref="SetModelView"/>.
        /// </summary>
        internal void DrawLabels(Control.Workspace.DrawSceneParams data)
        {
            if (screenAxes == null)
                return;

            Graphics.RenderContextBase renderContext = data.RenderContext;
            renderContext.PushMatrices();
            ((Viewport)data.Viewport).SetPixelProjection(0f, 0.001f);

            OverlayImage.DrawText(renderContext, LabelOrigin, LabelFont, LabelColorName, data.DrawScale, center.X, center.Y);
            string[] texts = { LabelAxisX, LabelAxisY, LabelAxisZ };
            Color[] colors = { LabelColorX, LabelColorY, LabelColorZ };
            for (int i = 0; i < 3; i++)
                OverlayImage.DrawText(renderContext, texts[i], LabelFont, colors[i], data.DrawScale, center.X + (float)screenAxes[i].X, center.Y + (float)screenAxes[i].Y);

            renderContext.PopMatrices();
        }
    }
}
