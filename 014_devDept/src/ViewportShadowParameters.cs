/*
 * Builds shader parameters from a viewport, taking the context, display-mode shadow and mapping
 * settings, backface settings and current transformation from its pst owner.
 */
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

sealed class ViewportShadowParameters : ShaderParameters
{
	/// <summary>
	/// Uses a line width of 1 and an empty rectangle.
	/// </summary>
	public ViewportShadowParameters(Viewport vp) : this(vp, 1, RectangleF.Empty) { }

	public ViewportShadowParameters(Viewport vp, float lineWidth, RectangleF viewport) : base(vp.pst.renderContext,
		vp.GetViewFrame(),
		(CameraBase)vp.Camera,
		vp.pst.GetRenderedDisplayModeSettings().ShadowMode, vp.pst.GetRenderedDisplayModeSettings().RealisticShadowQuality, vp.Background, 
		vp.pst.GetBackfaceSettings(), vp.pst.GetRenderedDisplayModeSettings().EnvironmentMapping,
		lineWidth, viewport, vp.pst.Entities.CurrentTransformation ?? new Identity())
	{
	}
}
