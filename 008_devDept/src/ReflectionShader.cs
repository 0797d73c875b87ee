/*
 * Drives a reflection effect shader: it fills placeholders in the shader sources, picks background
 * code by style, and uploads per-frame uniforms. ComposeStrings splices the vertex header, the
 * shared code, the background code and the shadow fragments into the sources, then lets the base
 * class finish. SetParameters compares the requested background style with the one
 * BuildBackgroundCode last built into the sources; on a change it rebuilds and recompiles before
 * setting any uniform. It then uploads colors, layout and texture settings for the current style,
 * followed by the reflection intensity, height and plane.
 */
using System.Diagnostics;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Graphics;
using OpenGL;

internal class ReflectionShader : EffectShaderBase
{
	/// <summary>
	/// Set by SetParameters from the background style. CubicGradient and Image give 3553, styles
	/// without a case give 0, and the other styles leave the previous value.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected int TextureTarget;

	/// <summary>
	/// The style the current sources were built for; SetParameters recompiles when the requested
	/// style differs.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private backgroundStyleType backgroundStyle;

	/// <summary>
	/// Header text spliced into the vertex source; it is assigned in InitializeShader.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string vertexHeader;

	public ReflectionShader(ReflectionShaderParameters parameters)
		: base(parameters)
	{
	}

	public ReflectionShader()
	{
	}

	public override void InitializeShader(ShaderParameters parameters)
	{
		// Assigned before the base call, so the header is already in place if base initialization
		// composes the sources.
		vertexHeader = ResourceStrings.GetString(984972955);
		base.InitializeShader(parameters);
	}

	/// <summary>
	/// Returns the background template with its two placeholders filled for the given style, and
	/// records that style. None and Solid share one pair. A style with no case leaves both texts
	/// empty, so the placeholders are simply removed.
	/// </summary>
	private string BuildBackgroundCode(backgroundStyleType styleMode)
	{
		backgroundStyle = styleMode;
		string text = ResourceStrings.GetString(984973175);
		string colorCode = string.Empty;
		string declarations = string.Empty;
		switch (styleMode)
		{
		case backgroundStyleType.None:
		case backgroundStyleType.Solid:
			declarations = ResourceStrings.GetString(984973278);
			colorCode = ResourceStrings.GetString(984973250);
			break;
		case backgroundStyleType.LinearGradient:
			declarations = ResourceStrings.GetString(984973213);
			colorCode = ResourceStrings.GetString(984969239);
			break;
		case backgroundStyleType.CubicGradient:
			declarations = ResourceStrings.GetString(984969456);
			colorCode = ResourceStrings.GetString(984969569);
			break;
		case backgroundStyleType.Image:
			declarations = ResourceStrings.GetString(984969727);
			colorCode = ResourceStrings.GetString(984969961);
			break;
		}
		// The color code goes in before the declarations, and each Replace changes every
		// occurrence of its placeholder.
		text = text.Replace(ResourceStrings.GetString(984969999), colorCode);
		return text.Replace(ResourceStrings.GetString(984970042), declarations);
	}

	protected override void ComposeStrings(realisticShadowQualityType shadowQuality, BackgroundSettings background, LightSettings[] lights)
	{
		// Vertex placeholders are filled before the base composes, so the base works on sources
		// that already carry this shader's code.
		EffectShaderBase.ReplaceToken(ref vertexCode, ResourceStrings.GetString(984970017), ResourceStrings.GetString(984970182));
		EffectShaderBase.ReplaceToken(ref vertexCode, ResourceStrings.GetString(984970154), vertexHeader);
		EffectShaderBase.ReplaceToken(ref vertexCode, ResourceStrings.GetString(984966977), SharedCode);
		EffectShaderBase.ReplaceToken(ref fragmentCode, ResourceStrings.GetString(984970308), BuildBackgroundCode(background.StyleMode));
		// The shadow snippet has its own placeholder, filled only when shadows are enabled, before
		// the snippet is spliced into the fragment source.
		string shadowCode = ResourceStrings.GetString(984970268);
		if (ShadowsEnabled)
		{
			EffectShaderBase.ReplaceToken(ref shadowCode, ResourceStrings.GetString(984970426), ResourceStrings.GetString(984970588));
		}
		EffectShaderBase.ReplaceToken(ref fragmentCode, ResourceStrings.GetString(984970017), shadowCode);
		EffectShaderBase.ReplaceToken(ref fragmentCode, ResourceStrings.GetString(984970618), ResourceStrings.GetString(984970527));
		// This placeholder gets one of two snippets depending on ShadowsEnabled, so it is filled
		// in either case.
		if (ShadowsEnabled)
		{
			EffectShaderBase.ReplaceToken(ref fragmentCode, ResourceStrings.GetString(984965404), ResourceStrings.GetString(984970746));
		}
		else
		{
			EffectShaderBase.ReplaceToken(ref fragmentCode, ResourceStrings.GetString(984965404), ResourceStrings.GetString(984970958));
		}
		base.ComposeStrings(shadowQuality, background, lights);
	}

	public override void SetParameters(object data)
	{
		// Throws InvalidCastException unless data is a ReflectionShaderParameters.
		ReflectionShaderParameters reflectionShaderParameters = (ReflectionShaderParameters)data;
		int[] viewFrame = reflectionShaderParameters.ViewFrame;
		BackgroundSettings backgroundSettings = (BackgroundSettings)(object)reflectionShaderParameters.Background;
		// Rebuilding and compiling here, before any uniform upload, means the values below are set
		// after the program matching the new style is compiled.
		if (backgroundStyle != backgroundSettings.StyleMode)
		{
			BuildStrings(reflectionShaderParameters.ShadowQuality, backgroundSettings, reflectionShaderParameters.RenderContext.ActiveLights);
			Compile(reflectionShaderParameters.RenderContext);
		}
		base.SetParameters(reflectionShaderParameters);
		// Binds the background texture to unit 2, the unit the sampler uniform is set to below for
		// the textured styles.
		reflectionShaderParameters.Background.SetTexture(reflectionShaderParameters.RenderContext, TextureBase.textureUnitType.TEXTURE2);
		// Bottom color as floats from 0 to 1: each byte channel is divided by 255, so 255 gives
		// 1.0 and 51 gives 0.2.
		float[] array = new float[4];
		Color color = RenderContextUtility.ConvertColor(backgroundSettings.BottomColor);
		array[0] = (float)color.R / 255f;
		array[1] = (float)color.G / 255f;
		array[2] = (float)color.B / 255f;
		array[3] = (float)color.A / 255f;
		// Top color, converted the same way.
		float[] array2 = new float[4];
		color = RenderContextUtility.ConvertColor(backgroundSettings.TopColor);
		array2[0] = (float)color.R / 255f;
		array2[1] = (float)color.G / 255f;
		array2[2] = (float)color.B / 255f;
		array2[3] = (float)color.A / 255f;
		backgroundStyleType styleMode = backgroundSettings.StyleMode;
		switch (styleMode)
		{
		// With no background, the parent's back color goes to the same uniform that Solid fills
		// with the top color.
		case backgroundStyleType.None:
		{
			color = reflectionShaderParameters.ParentBackColor;
			gl.Uniform4f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971056)), (float)color.R / 255f, (float)color.G / 255f, (float)color.B / 255f, (float)color.A / 255f);
			break;
		}
		case backgroundStyleType.Solid:
			gl.Uniform4f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971056)), array2[0], array2[1], array2[2], array2[3]);
			break;
		// A linear gradient uploads both colors, viewFrame[3] scaled by DrawScale, viewFrame[1],
		// and the zoom offset as a fraction of viewFrame[3]. For example, ZoomRect.Y 100 over 400
		// gives 0.25.
		case backgroundStyleType.LinearGradient:
			gl.Uniform4f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971041)), array[0], array[1], array[2], array[3]);
			gl.Uniform4f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971056)), array2[0], array2[1], array2[2], array2[3]);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971219)), (float)viewFrame[3] * reflectionShaderParameters.DrawScale);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971262)), (float)viewFrame[1]);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971251)), (float)reflectionShaderParameters.ZoomRect.Y / (float)viewFrame[3]);
			break;
		case backgroundStyleType.CubicGradient:
			// The sampler is set to unit 2, matching the texture bound above.
			gl.Uniform1i.Invoke(GetUniformLocation(ResourceStrings.GetString(984971161)), 2);
			TextureTarget = 3553;
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971219)), (float)viewFrame[3] * reflectionShaderParameters.DrawScale);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971262)), (float)viewFrame[1]);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971251)), (float)reflectionShaderParameters.ZoomRect.Y / (float)viewFrame[3]);
			break;
		case backgroundStyleType.Image:
		{
			gl.Uniform1i.Invoke(GetUniformLocation(ResourceStrings.GetString(984971161)), 2);
			TextureTarget = 3553;
			float imageWidth;
			float imageHeight;
			// The scale factors relate the frame to the scaled image: a frame width of 800 and an
			// image width of 400 at scale 1 give scaleX 2. Unlike the gradient styles, this case
			// uploads viewFrame[3] unscaled and passes DrawScale as a uniform of its own.
			float scale = backgroundSettings.GetImageScale((float)viewFrame[2], (float)viewFrame[3], out imageWidth, out imageHeight);
			float scaleX = (float)viewFrame[2] / (imageWidth * scale);
			float scaleY = (float)viewFrame[3] / (imageHeight * scale);
			float offsetX = (float)reflectionShaderParameters.ZoomRect.X / (float)viewFrame[2];
			float offsetY = (float)reflectionShaderParameters.ZoomRect.Y / (float)viewFrame[3];
			float originX = (float)viewFrame[0];
			float originY = (float)viewFrame[1];
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971139)), scaleX);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971169)), scaleY);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984959047)), (float)viewFrame[2]);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971219)), (float)viewFrame[3]);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984959091)), originX);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971262)), originY);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984959076)), offsetX);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984971251)), offsetY);
			gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984958994)), (float)reflectionShaderParameters.DrawScale);
			break;
		}
		default:
			// Styles without a case clear the texture target.
			TextureTarget = 0;
			break;
		}
		gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984958982)), reflectionShaderParameters.ReflectionIntensity);
		// The plane offset is the negated D of the reflection plane equation.
		float planeOffset = (float)(-reflectionShaderParameters.ReflectionPlane.Equation.D);
		// The maximum height is uploaded at 80%, so 10 becomes 8.
		gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984959016)), reflectionShaderParameters.ReflectionMaxHeight * 0.8f);
		gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(984959185)), planeOffset);
		// The normal is sent with w = 0, marking it as a direction rather than a point.
		gl.Uniform4f.Invoke(GetUniformLocation(ResourceStrings.GetString(984959229)), (float)reflectionShaderParameters.ReflectionPlaneNormal.X, (float)reflectionShaderParameters.ReflectionPlaneNormal.Y, (float)reflectionShaderParameters.ReflectionPlaneNormal.Z, 0f);
	}

	public override void SetParametersForShadow(object data)
	{
		// Shadow uniforms, including the pass count, are set only when shadows are enabled;
		// otherwise the call does nothing.
		if (ShadowsEnabled)
		{
			base.SetParametersForShadow(data);
			gl.Uniform1i.Invoke(GetUniformLocation(ResourceStrings.GetString(984959215)), ((ShaderParameters)data).NumberOfPasses);
		}
	}

	public override bool Enable(RenderContextBase renderContext)
	{
		if (!base.Enable(renderContext))
		{
			return false;
		}
		// Activates unit 2 and then unit 0, so unit 0 is the active unit when Enable returns true.
		renderContext.SetActiveTexture(TextureBase.textureUnitType.TEXTURE2);
		renderContext.SetActiveTexture(TextureBase.textureUnitType.TEXTURE0);
		return true;
	}

	public override void Disable(RenderContextBase renderContext)
	{
		base.Disable(renderContext);
		// Calls gl.Disable for the two values below while unit 2 is active, then makes unit 0
		// active again.
		renderContext.SetActiveTexture(TextureBase.textureUnitType.TEXTURE2);
		gl.Disable(3552);
		gl.Disable(3553);
		renderContext.SetActiveTexture(TextureBase.textureUnitType.TEXTURE0);
	}

	internal override bool UsesReflection()
	{
		return true;
	}

	public override string ToString()
	{
		// Puts this shader's label in front of the base description.
		return ResourceStrings.GetString(984980552) + base.ToString();
	}
}
