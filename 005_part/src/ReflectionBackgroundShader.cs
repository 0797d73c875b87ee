/*
 * Shader program that draws a reflective surface over the scene background, building its GLSL
 * source from resource templates and setting its uniforms for each draw. InitializeShader stores
 * the reflective snippet before the base setup. ComposeStrings builds the vertex and fragment
 * source, picking the background code by style through GetBackgroundSourceCode, which also records
 * that style. SetParameters rebuilds and recompiles when the background style has changed since
 * then, and then uploads background colors, viewport values and reflection-plane uniforms. Enable
 * and Disable switch between the background and base texture units.
 */
using System;
using OpenGL;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;


internal class ReflectionBackgroundShader : ShaderProgramBase
{
	/// <summary>
	/// Set to TEXTURE_2D for CubicGradient and Image and to 0 for unlisted styles; None, Solid and
	/// LinearGradient leave the previous value.
	/// </summary>
	protected int textureTarget;
	/// <summary>
	/// Style whose source was last composed; SetParameters compares it with the incoming style to
	/// decide whether to rebuild.
	/// </summary>
	private backgroundStyleType gDefinedBackgroundStyle;
	private string gReflectiveComponent;


	public ReflectionBackgroundShader(ReflectionShaderParameters parameters)
		: base(parameters) {
	}

	public ReflectionBackgroundShader()
		: base()
	{
	}


	public override void InitializeShader(ShaderParameters parameters)
	{
		// Stored before base initialization; ComposeStrings inserts it into the vertex source.
		gReflectiveComponent = Resources.SourceEnvReflective;

		base.InitializeShader(parameters);
	}

	private string GetBackgroundSourceCode(backgroundStyleType styleType)
	{
		// Recorded here, so composing the source for a style also marks that style as current for
		// SetParameters.
		gDefinedBackgroundStyle = styleType;

		string template = Resources.SourceBackground;

		string backSrcCode = string.Empty;
		string outputSrcCode = string.Empty;
		// None shares the solid snippets; a style not listed leaves both snippets empty, so the
		// placeholders are replaced with nothing.
		switch (styleType)
		{
			case backgroundStyleType.None:
			case backgroundStyleType.Solid:
				{
					outputSrcCode = Resources.OutputSolid;
					backSrcCode = Resources.BackgroundSolid;
				}
				break;
			case backgroundStyleType.LinearGradient:
				{
					outputSrcCode = Resources.OutputLinearGradient;
					backSrcCode = Resources.BackgroundLinearGradient;
				}
				break;
			case backgroundStyleType.CubicGradient:
				{
					outputSrcCode = Resources.OutputCubicGradient;
					backSrcCode = Resources.BackgroundCubicGradient;
				}
				break;
			case backgroundStyleType.Image:
				{
					outputSrcCode = Resources.OutputImage;
					backSrcCode = Resources.BackgroundImage;
				}
				break;
		}

		// Fills the background and output placeholders of the shared template with the snippets
		// chosen above.
		template = template.Replace(Resources.BackgroundDefine, backSrcCode);
		template = template.Replace(Resources.OutputDefine, outputSrcCode);

		return template;
	}

	protected override void ComposeStrings(realisticShadowQualityType quality, BackgroundSettings background, LightSettings[] lights)
	{
		AddDefine(ref vertexCode, Resources.VertSrcHeader, Resources.Uniforms);
		AddDefine(ref vertexCode, Resources.SourceVert, gReflectiveComponent);
		AddDefine(ref vertexCode, Resources.SourceEnvVert, environmentVertexCode);

		AddDefine(ref fragmentCode, Resources.SourceFrag, GetBackgroundSourceCode(background.StyleMode));
		string definesString = Resources.DefinesString;
		// Transparency adds an extra define, and a separate output variant is chosen below for
		// transparent and opaque rendering.
		if (transparencyEnabled)
		{
			AddDefine(ref definesString, Resources.TransparencyAvailableDefine, Resources.TransparencyDefine);
		}

		AddDefine(ref fragmentCode, Resources.VertSrcHeader, definesString);
		AddDefine(ref fragmentCode, Resources.DefFragSrcHeader, Resources.SourceFaceReflection);
		if (transparencyEnabled)
		{
			AddDefine(ref fragmentCode, Resources.FragmentOutputDefine, Resources.OutputDefineTransparency);
		}
		else
		{
			AddDefine(ref fragmentCode, Resources.FragmentOutputDefine, Resources.OutputDefineNonTransparency);
		}

		// Called after the local insertions into vertexCode and fragmentCode.
		base.ComposeStrings(quality, background, lights);
	}

	public override void SetParameters(object value)
	{
		ReflectionShaderParameters parameters = (ReflectionShaderParameters)value;
		int[] view = parameters.ViewFrame;

		// Source is rebuilt and recompiled only on a style change; other parameter changes need
		// only new uniform values.
		if (gDefinedBackgroundStyle != parameters.Background.StyleMode)
		{
			ComposeStrings(parameters.ShadowQuality, parameters.Background, parameters.renderContext.ActiveLights);
			Compile(parameters.renderContext);
		}

		base.SetParameters(parameters);

		parameters.Background.BindTexture(parameters.renderContext, TextureBase.textureUnitType.Background);

		// Colors become RGBA floats in 0..1 by dividing each 0..255 channel by 255, e.g. 128 gives
		// about 0.502.
		float[] topcol, botcol;
		{
			Color color = RenderContextUtility.ConvertColor(parameters.Background.BottomColor);
			botcol = new float[] { color.R / (float)255, color.G / (float)255, color.B / (float)255, color.A / (float)255 };
		}
		{
			Color color = RenderContextUtility.ConvertColor(parameters.Background.TopColor);
			topcol = new float[] { color.R / (float)255, color.G / (float)255, color.B / (float)255, color.A / (float)255 };
		}
		switch (parameters.Background.StyleMode)
		{
			// None takes its solid color from the parent's back color; Solid uses the top color.
			case backgroundStyleType.None:
				Color parentBackColor = parameters.ParentBackColor;
				gl.Uniform4f(GetUniformLocation("solidcol"), parentBackColor.R / (float)255, parentBackColor.G / (float)255, parentBackColor.B / (float)255, parentBackColor.A / (float)255);
				break;
			case backgroundStyleType.Solid:
				gl.Uniform4f(GetUniformLocation("solidcol"), topcol[0], topcol[1], topcol[2], topcol[3]);
				break;
			case backgroundStyleType.LinearGradient:
				gl.Uniform4f(GetUniformLocation("botcol"), botcol[0], botcol[1], botcol[2], botcol[3]);
				gl.Uniform4f(GetUniformLocation("solidcol"), topcol[0], topcol[1], topcol[2], topcol[3]);
				// view[3] serves as the window height and is scaled by DrawScale; dely is the zoom
				// rectangle's Y offset as a fraction of that height.
				gl.Uniform1f(GetUniformLocation("winheight"), view[3] * parameters.DrawScale);
				gl.Uniform1f(GetUniformLocation("viewy"), view[1]);
				gl.Uniform1f(GetUniformLocation("dely"), parameters.ZoomRect.Y / view[3]);
				break;
			case backgroundStyleType.CubicGradient:
				// The environment map sampler reads texture unit 2.
				gl.Uniform1i(GetUniformLocation("envMap"), 2);
				textureTarget = gl.TEXTURE_2D;
				gl.Uniform1f(GetUniformLocation("winheight"), view[3] * parameters.DrawScale);
				gl.Uniform1f(GetUniformLocation("viewy"), view[1]);
				gl.Uniform1f(GetUniformLocation("dely"), parameters.ZoomRect.Y / view[3]);
				break;
			case backgroundStyleType.Image:
				gl.Uniform1i(GetUniformLocation("envMap"), 2);
				textureTarget = gl.TEXTURE_2D;

				float w, h;
				float scaleFactor = parameters.Background.GetImageScale(view[2], view[3], out w, out h);

				// Tiling scale is the view size over the scaled image size, e.g. view[2] 800, w
				// 400 and scaleFactor 1 give scalex 2.
				float swidth = view[2] / (w * scaleFactor);
				float sheight = view[3] / (h * scaleFactor);
				float deltax = parameters.ZoomRect.X / view[2];
				float deltay = parameters.ZoomRect.Y / view[3];

				float viewx = view[0];
				float viewy = view[1];

				gl.Uniform1f(GetUniformLocation("scalex"), swidth);
				gl.Uniform1f(GetUniformLocation("scaley"), sheight);
				gl.Uniform1f(GetUniformLocation("winwidth"), view[2]);
				gl.Uniform1f(GetUniformLocation("winheight"), view[3]);
				gl.Uniform1f(GetUniformLocation("viewx"), viewx);
				gl.Uniform1f(GetUniformLocation("viewy"), viewy);
				gl.Uniform1f(GetUniformLocation("delx"), deltax);
				gl.Uniform1f(GetUniformLocation("dely"), deltay);
				gl.Uniform1f(GetUniformLocation("scale"), (float)parameters.DrawScale);
				break;
			default:
				textureTarget = 0;
				break;
		}

		gl.Uniform1f(GetUniformLocation("strength"), parameters.ReflectionIntensity);
		// The original plane distance is the negated D of the plane equation; planeDistance is 80%
		// of ReflectionMaxHeight, and the normal is sent with w set to 0.
		float d = (float)-parameters.ReflectionPlane.Equation.D;
		gl.Uniform1f(GetUniformLocation("planeDistance"), parameters.ReflectionMaxHeight * 0.8f);
		gl.Uniform1f(GetUniformLocation("origPlaneDistance"), d);
		gl.Uniform4f(GetUniformLocation("planeNormal"), (float)parameters.ReflectionPlaneNormal.X, (float)parameters.ReflectionPlaneNormal.Y, (float)parameters.ReflectionPlaneNormal.Z, 0);
	}

	public override void SetParametersForShadow(object value)
	{
		// Without transparency the shadow-pass uniforms, including numPasses, are not set at all.
		if (!transparencyEnabled)
		{
			return;
		}

		base.SetParametersForShadow (value);

		ShaderParameters parameters = (ShaderParameters)value;
		gl.Uniform1i(GetUniformLocation("numPasses"), parameters.NumberOfPasses);
	}

	public override bool Enable(RenderContextBase rContext)
	{
		if (!base.Enable(rContext)) return false;

		// Reset the texture unit to the first texture.
		rContext.SetActiveTexture(TextureBase.textureUnitType.Background);
		// Leaves the base unit active after the background unit has been selected.
		rContext.SetActiveTexture(TextureBase.textureUnitType.Base);

		return true;
	}

	public override void Disable(RenderContextBase rContext)
	{
		base.Disable(rContext);

		// Texturing is switched off on the background unit, then the base unit is made active
		// again.
		rContext.SetActiveTexture(TextureBase.textureUnitType.Background);
		gl.Disable(gl.TEXTURE_1D);
		gl.Disable(gl.TEXTURE_2D);

		rContext.SetActiveTexture(TextureBase.textureUnitType.Base);
	}


	internal override bool SupportsReflection
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Returns a string that represents the current object.
	/// </summary>
	/// <returns>A string that represents the current object.</returns>
	public override string ToString()
	{
		// Prefixes the base description with "Reflection".
		return "Reflection" + base.ToString();
	}
}
