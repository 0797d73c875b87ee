/*
 * Builds shader parameters from a viewport, taking its view frame, camera and background plus its
 * parent's render context and display settings. The one-argument form uses a scale of 1 and an
 * empty rectangle, and a null parent transformation is replaced by an identity.
 */
using System.Drawing;
using devDept.Eyeshot.Control;
using devDept.Eyeshot;
using devDept.Graphics;

internal sealed class ViewportShaderParameters : ShaderParameters
{
    public ViewportShaderParameters(Viewport viewport) : this(viewport, 1, RectangleF.Empty)
    {
    }
    public ViewportShaderParameters(Viewport viewport, float screenScale, RectangleF viewportRectangle) : base(viewport.parent.renderContext, viewport.GetViewFrame(), viewport.Camera, viewport.parent.RenderedDisplayOptions.ShadowMode, viewport.parent.RenderedDisplayOptions.RealisticShadowQuality, viewport.Background, viewport.parent.BackfaceOptions, viewport.parent.RenderedDisplayOptions.EnvironmentMapping, screenScale, viewportRectangle, viewport.parent.CurrentTransformation ?? new devDept.Geometry.Identity())
    {
    }
}
