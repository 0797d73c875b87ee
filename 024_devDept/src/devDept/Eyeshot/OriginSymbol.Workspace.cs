using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// How the workspace draws the origin symbol and its labels.
    /// </summary>
    public partial class OriginSymbol
    {
        /// <summary>
        /// The viewport the labels are projected on, set by <see cref="Setter_ShaderParams"/>.
        /// </summary>
        private Viewport labelViewport;

        /// <summary>
        /// Gets the origin and the ends of the three axes, in world coordinates: <see cref="Size"/>
        /// pixels long at the depth of the camera target.
        /// </summary>
        private Point3D[] GetAxesPoints(Viewport viewport)
        {
            Transformation t = Transformation ?? new Identity();
            double length = Size * viewport.GetWorldSizeOfPixel();
            Point3D origin = t * Point3D.Origin;
            return new[]
            {
                origin,
                t * new Point3D(length, 0, 0),
                t * new Point3D(0, length, 0),
                t * new Point3D(0, 0, length)
            };
        }

        /// <summary>
        /// Draws the three axes from the origin, each in the color of its label, projected on
        /// the viewport being drawn.
        /// </summary>
        internal void DrawInternal(Control.Workspace.DrawSceneParams data)
        {
            Viewport viewport = (Viewport)data.Viewport;
            Point3D[] p = viewport.WorldToScreen(GetAxesPoints(viewport));
            Graphics.RenderContextBase renderContext = data.RenderContext;
            Color[] colors = { XAxisLabelTextColor, YAxisLabelTextColor, ZAxisLabelTextColor };

            renderContext.PushMatrices();
            viewport.SetPixelProjection(0f, 0.001f);
            renderContext.SetShader(Graphics.shaderType.NoLights);
            renderContext.SetLineSize(2f * data.DrawScale, false, false);
            for (int i = 0; i < 3; i++)
            {
                renderContext.SetColorWireframe(colors[i]);
                renderContext.DrawLines(new[] { new Point3D(p[0].X, p[0].Y, 0), new Point3D(p[i + 1].X, p[i + 1].Y, 0) });
            }
            renderContext.SetLineSize(1f, false, false);
            renderContext.PopMatrices();
        }

        /// <summary>
        /// Takes the viewport of <paramref name="data"/> for the labels drawn next and sets the
        /// texture shader, with the draw's shader parameters, they are drawn with.
        /// </summary>
        internal void Setter_ShaderParams(Control.Workspace.DrawSceneParams data)
        {
            labelViewport = (Viewport)data.Viewport;
            data.RenderContext.SetShader(Graphics.shaderType.Texture2DNoLights, data.ShaderParams);
        }

        /// <summary>
        /// Draws the axis texts at the ends of the axes, with the font scaled by
        /// <paramref name="drawScale"/>, in the viewport set by <see cref="Setter_ShaderParams"/>.
        /// </summary>
        internal void DrawLabel(Graphics.RenderContextBase renderContext, float drawScale)
        {
            if (labelViewport == null)
                return;

            Point3D[] p = labelViewport.WorldToScreen(GetAxesPoints(labelViewport));
            string[] texts = { XText, YText, ZText };
            Color[] colors = { XAxisLabelTextColor, YAxisLabelTextColor, ZAxisLabelTextColor };

            for (int i = 0; i < 3; i++)
                OverlayImage.DrawText(renderContext, texts[i], LabelFont, colors[i], drawScale, (float)p[i + 1].X, (float)p[i + 1].Y);
        }
    }
}
