/*
 * Builds ShaderParameters from a viewport's render settings, view frame, camera and background.
 */
using devDept.Graphics;

internal sealed class ViewportShaderParameters : ShaderParameters
{
    /// <summary>
    /// Defaults to a brightness scale of 1.0 and an empty clipping box.
    /// </summary>
    public ViewportShaderParameters(devDept.Eyeshot.Viewport viewport)
        : this(viewport, 1.0f, System.Drawing.RectangleF.Empty)
    { }

    /// <summary>
    /// A null CurrentTransformation is replaced by a new Identity, so the base never receives a
    /// null transformation.
    /// </summary>
    public ViewportShaderParameters(devDept.Eyeshot.Viewport viewport, float brightnessScale, System.Drawing.RectangleF clippingBox)
        : base(viewport.geu.ihv, viewport.GetViewFrame(), viewport.Camera, viewport.geu.RenderedSettings.ShadowMode, viewport.geu.RenderedSettings.RealisticShadowQuality, viewport.Background, viewport.geu.Backface, viewport.geu.RenderedSettings.EnvironmentMapping, brightnessScale, clippingBox, viewport.geu.CurrentTransformation == null ? new devDept.Geometry.Identity() : viewport.geu.CurrentTransformation)
    { }
}
