/*
 * Sets up a shader that draws a reflection over the view background. Before drawing, SetParameters
 * checks the background style mode. If it has changed, the shader is rebuilt and recompiled
 * through recreate. It then uploads the background colors or texture mapping values for that mode,
 * plus the reflection intensity, height and plane. Enable and Disable switch the active texture
 * units around the base program's use, and shadow uniforms are set only when shadows are included.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Graphics;
using OpenGL;

internal class ReflectionShader : ShaderBase
{
	/// <summary>
	/// Set by SetParameters to gl.TEXTURE_2D for the image and texture styles, to 0 for styles
	/// outside the switch, and left as it was for the color and slide styles.
	/// </summary>
	protected int TextureTarget;

	public ReflectionShader() { }

	#region Reflection Shader

	/// <summary>
	/// Creates a new Reflection shader considering BackgroundSettings.StyleMode set.
	/// </summary>
	/// <param name="aRenderContext">OglRenderContext object.</param>
	/// <param name="aQuality">Quality of shadows.</param>
	/// <param name="aBackground">BackgroundSettings object.</param>
	/// <param name="aLights">Array of LightSettings objects.</param>
	private void recreate(OglRenderContext aRenderContext, realisticShadowQualityType aQuality, BackgroundSettings aBackground, LightSettings[] aLights)
	{
		// Releases the current program before a new one is built for the requested style, shadow
		// quality and lights.
		Dispose();

		ShaderFactory setup = new ShaderFactory(aRenderContext, true, aLights, aQuality, aBackground);

		// The factory wraps this shader into a new one, whose state is copied here; the clone is
		// disposed only after CopyFrom has taken it.
		ShaderBase clone = (ShaderBase)setup.WrapShader(this);
		CopyFrom(clone);
		clone.Dispose();
	}

	public override void SetParameters(object aParameters)
	{
		ReflectionShaderParameters parameters = (ReflectionShaderParameters)aParameters;
		int[] viewFrame = parameters.ViewFrame;

		BackgroundSettings backgroundSettings = (BackgroundSettings)parameters.Background;

		// The program is rebuilt and compiled only when its style mode differs from the
		// background's, so a style change takes effect before any uniform below is set.
		if (GetStyleMode() != backgroundSettings.StyleMode)
		{
			recreate((OglRenderContext)parameters.RenderContext, parameters.ShadowQuality, backgroundSettings, parameters.RenderContext.ActiveLights);
			Compile(parameters.RenderContext);
		}

		// Runs after a possible rebuild, so the base parameters land on the current program.
		base.SetParameters(parameters);

		// Set the background parameters
		parameters.Background.SetTexture(parameters.RenderContext, TextureBase.textureUnitType.Combine);

		float[] bottomColor;
		float[] topColor;

		// Each channel is mapped from 0–255 to 0–1, e.g. 128 becomes about 0.502.
		System.Drawing.Color translucentColor = RenderContextUtility.ConvertColor(backgroundSettings.BottomColor);
		bottomColor = new float[] { translucentColor.R / 255f, translucentColor.G / 255f, translucentColor.B / 255f, translucentColor.A / 255f };
		translucentColor = RenderContextUtility.ConvertColor(backgroundSettings.TopColor);
		topColor = new float[] { translucentColor.R / 255f, translucentColor.G / 255f, translucentColor.B / 255f, translucentColor.A / 255f };

		switch (backgroundSettings.StyleMode)
		{
			case backgroundStyleType.SolidColor:
				{
					var parentBackColor = parameters.ParentBackColor;
					// Solid mode writes the parent's back color into the same uniform that
					// receives the top color in the gradient and slide cases.
					gl.Uniform4f(GetUniformLocation(ResourceStrings.GetString(-535047)), parentBackColor.R / 255f, parentBackColor.G / 255f, parentBackColor.B / 255f, parentBackColor.A / 255f);
					break;
				}
			case backgroundStyleType.GradientColor:
				gl.Uniform4f(GetUniformLocation(ResourceStrings.GetString(-535047)), topColor[0], topColor[1], topColor[2], topColor[3]);
				break;

			case backgroundStyleType.Slide:
				gl.Uniform4f(GetUniformLocation(ResourceStrings.GetString(-535062)), bottomColor[0], bottomColor[1], bottomColor[2], bottomColor[3]);
				gl.Uniform4f(GetUniformLocation(ResourceStrings.GetString(-535047)), topColor[0], topColor[1], topColor[2], topColor[3]);
				// The slide and image styles pass the view height times the draw scale, the view's
				// y origin, and the zoom rectangle's Y as a fraction of the view height.
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535528)), viewFrame[3] * parameters.DrawScale);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535549)), viewFrame[1]);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535496)), parameters.ZoomRect.Y / viewFrame[3]);
				break;

			case backgroundStyleType.BackgroundImage:
				// The integer 2 is written to this uniform in both image styles.
				gl.Uniform1i(GetUniformLocation(ResourceStrings.GetString(-535518)), 2);
				TextureTarget = gl.TEXTURE_2D;
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535528)), viewFrame[3] * parameters.DrawScale);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535549)), viewFrame[1]);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535496)), parameters.ZoomRect.Y / viewFrame[3]);
				break;

			case backgroundStyleType.BackgroundTexture:
				gl.Uniform1i(GetUniformLocation(ResourceStrings.GetString(-535518)), 2);

				TextureTarget = gl.TEXTURE_2D;

				float imageAspectRatio = backgroundSettings.GetImageScale(viewFrame[2], viewFrame[3], out float h, out float v);

				// E.g. a width of 800 with h = 1 and an aspect ratio of 2 gives tw = 400; th works
				// the same way from the height and v.
				float tw = viewFrame[2] / (h * imageAspectRatio);
				float th = viewFrame[3] / (v * imageAspectRatio);

				float zoomCenterX = parameters.ZoomRect.X / viewFrame[2];
				float zoomCenterY = parameters.ZoomRect.Y / viewFrame[3];

				float xLeft = viewFrame[0];
				float yBottom = viewFrame[1];

				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535480)), tw);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535446)), th);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535404)), viewFrame[2]);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535528)), viewFrame[3]);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535368)), xLeft);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535549)), yBottom);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535371)), zoomCenterX);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535496)), zoomCenterY);
				gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535329)), (float)parameters.DrawScale);
				break;

			// Styles outside the switch set no background uniforms and clear TextureTarget.
			default:
				TextureTarget = 0;
				break;
		}

		gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535349)), parameters.ReflectionIntensity);

		// The plane offset is the negated D term of the plane equation, e.g. D = -5 gives 5.
		float reflectionPlaneOffset = (float)-parameters.ReflectionPlane.Equation.D;
		// The maximum height is sent at 80%, e.g. 10 becomes 8.
		gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535311)), parameters.ReflectionMaxHeight * 0.8f);
		gl.Uniform1f(GetUniformLocation(ResourceStrings.GetString(-535782)), reflectionPlaneOffset);
		// The normal goes out as a four-component value with w set to 0.
		gl.Uniform4f(GetUniformLocation(ResourceStrings.GetString(-535794)),
					 (float)parameters.ReflectionPlaneNormal.X,
					 (float)parameters.ReflectionPlaneNormal.Y,
					 (float)parameters.ReflectionPlaneNormal.Z,
					 0f);
	}

	public override void SetParametersForShadow(object aParameters)
	{
		// Without shadows neither the base shadow uniforms nor the pass count are set.
		if (!IsShadowIncluded())
			return;

		base.SetParametersForShadow(aParameters);

		ShaderParameters parameters = (ShaderParameters)aParameters;
		gl.Uniform1i(GetUniformLocation(ResourceStrings.GetString(-535748)), parameters.NumberOfPasses);
	}

	public override bool Enable(RenderContextBase aRenderContext)
	{
		if (!base.Enable(aRenderContext))
			return false;

		// Selects the combine unit and then the GL texture unit, so the latter is left active
		// after enabling.
		aRenderContext.SetActiveTexture(TextureBase.textureUnitType.Combine);
		aRenderContext.SetActiveTexture(TextureBase.textureUnitType.GLTexture);

		return true;
	}

	public override void Disable(RenderContextBase aRenderContext)
	{
		base.Disable(aRenderContext);

		// Texturing is turned off on the combine unit, and the GL texture unit is made active
		// again, as Enable leaves it.
		aRenderContext.SetActiveTexture(TextureBase.textureUnitType.Combine);
		gl.Disable(gl.TEXTURE_1D);
		gl.Disable(gl.TEXTURE_2D);
		aRenderContext.SetActiveTexture(TextureBase.textureUnitType.GLTexture);
	}

	internal override bool IsShaderEnabled()
	{
		return true;
	}

	public override string ToString()
	{
		// The text is a fixed prefix followed by the base class's text.
		return ResourceStrings.GetString(-574555) + base.ToString();
	}
	#endregion
}
