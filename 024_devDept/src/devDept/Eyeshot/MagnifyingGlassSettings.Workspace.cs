using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// How the workspace draws the magnifying glass.
    /// </summary>
    public partial class MagnifyingGlassSettings
    {
        /// <summary>
        /// Draws the frame of the glass, <see cref="Size"/> pixels centered on the mouse location
        /// moved by <see cref="Offset"/>, while the workspace's magnifying glass is active.
        /// </summary>
        internal void Draw(Control.Workspace workspace, Control.Workspace.DrawSceneParams data)
        {
            if (!workspace.IsMagnifyingGlassActive())
                return;

            Viewport viewport = (Viewport)data.Viewport;
            Graphics.RenderContextBase renderContext = data.RenderContext;
            Rectangle r = viewport.GetViewportRectangle();
            // Control pixels count down from the top; the pixel projection counts up from the bottom.
            float cx = Location.X + Offset.X - r.Left;
            float cy = r.Bottom - (Location.Y + Offset.Y);
            float hw = Size.Width / 2f, hh = Size.Height / 2f;

            renderContext.PushMatrices();
            viewport.SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(Graphics.shaderType.NoLights);
            renderContext.SetColorWireframe(viewport.Background != null ? viewport.Background.GetContrastColor() : Color.Black);
            renderContext.DrawLineLoop(new[] { new Geometry.Point3D(cx - hw, cy - hh, 0), new Geometry.Point3D(cx + hw, cy - hh, 0), new Geometry.Point3D(cx + hw, cy + hh, 0), new Geometry.Point3D(cx - hw, cy + hh, 0) });
            renderContext.PopMatrices();
        }
    }
}
