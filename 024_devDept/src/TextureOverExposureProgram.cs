/*
 * Extends the reflection shader with texture over-exposure support. Initialize records whether
 * over-exposure is on before base initialization runs. ComposeStrings appends the over-exposure
 * code after the base shader source is built, and SetParameters sets its uniforms after the base
 * ones.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Graphics;
using OpenGL;
using System.Diagnostics;

internal sealed class TextureOverExposureProgram : ReflectionShader
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool OverExposureEnabled;

	public TextureOverExposureProgram(ReflectionShaderParameters renderParams)
		: base(renderParams)
	{
	}

	public TextureOverExposureProgram()
	{
	}

	public override void Initialize(ShaderParameters shaderParams)
	{
		usesExtensions = true;
		OverExposureEnabled = shaderParams.TextureOverExposure;
		base.Initialize(shaderParams);
	}

	protected override void ComposeStrings(realisticShadowQualityType shadowQuality, BackgroundSettings background, LightSettings[] lights)
	{
		base.ComposeStrings(shadowQuality, background, lights);
		ShaderStringBuilder.AppendTextureOverExposure(this, ref vertexCode, ref fragmentCode);
	}

	public override void SetParameters(object args)
	{
		base.SetParameters(args);
		ShaderStringBuilder.SetTextureOverExposureUniforms(args, shaderParameters, OverExposureEnabled, programObj);
	}

	public override void SetTextureOverExposure(bool textureOverExposure)
	{
		// When over-exposure was off at Initialize, this call does nothing. Otherwise the bool is
		// converted to an int, because Uniform1i takes an integer value.
		if (OverExposureEnabled)
		{
			gl.Uniform1i.Invoke(base.GetUniformLocation(StringTable.Get(873641395)), BoolConverter.ToInt(textureOverExposure));
		}
	}
}
