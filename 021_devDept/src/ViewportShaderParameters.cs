/*
 * Builds shader parameters from a viewport's renderer context, view frame, camera, shadow and
 * environment-mapping settings, background and lights; a null current transformation is replaced
 * by an identity transformation.
 */
using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;

internal sealed class ViewportShaderParameters : ShaderParameters
{
	/// <summary>
	/// Uses an environment light intensity of 1 and an empty target rectangle.
	/// </summary>
	public ViewportShaderParameters(Viewport vp) : this(vp, 1f, RectangleF.Empty) { }

	public ViewportShaderParameters(Viewport vp, float environmentMapLightIntensity, RectangleF targetRect)
		: base(
				vp.renderer.renderContext, vp.GetViewFrame(), vp.Camera,
				vp.renderer.displaySettings.ShadowMode, vp.renderer.displaySettings.RealisticShadowQuality, vp.Background, vp.renderer.lightSettings, vp.renderer.displaySettings.EnvironmentMapping,
				environmentMapLightIntensity,
				targetRect, vp.renderer.CurrentTransformation ?? new Identity()
			)
	{ }
}
