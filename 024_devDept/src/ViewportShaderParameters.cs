using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Graphics;

internal sealed class ViewportShaderParameters : ShaderParameters
{
    /// <summary>
    /// Uses screen scale 1 and an empty rectangle.
    /// </summary>
    public ViewportShaderParameters(Viewport viewport) : this(viewport, 1, RectangleF.Empty)
    {
    }
    /// <summary>
    /// Uses the identity transformation when there is no current transformation.
    /// </summary>
    public ViewportShaderParameters(Viewport viewport, float screenScale, RectangleF viewportRectangle) : base(viewport.afiw.renderContext, viewport.GetViewFrame(), viewport.Camera, viewport.afiw.ajof.ShadowMode, viewport.afiw.ajof.RealisticShadowQuality, viewport.Background, viewport.afiw.ajob, viewport.afiw.ajof.EnvironmentMapping, screenScale, viewportRectangle, viewport.afiw.CurrentTransformation ?? new devDept.Geometry.Identity())
    {
    }
}
