/*
 * Extends EnvironmentShader in two places. It appends over-exposure code to the vertex and
 * fragment sources after the base composes them, and sets extra uniforms after the base
 * parameters. It uses a flag copied from the shader parameters at initialization.
 */
using System.Diagnostics;

internal sealed class ExposureShaderProgram : EnvironmentShader
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool textureOverExposure;

	public ExposureShaderProgram(devDept.Graphics.ShaderParameters parameters)
		: base(parameters)
	{
	}

	public ExposureShaderProgram()
	{
	}

	public override void Initialize(devDept.Graphics.ShaderParameters parameters)
	{
		// Both fields are set before base.Initialize, so they already hold their values if base
		// initialization reaches ComposeStrings or SetParameters.
		srs = true;
		textureOverExposure = parameters.TextureOverExposure;
		base.Initialize(parameters);
	}

	protected override void ComposeStrings(devDept.Graphics.realisticShadowQualityType shadowQuality, devDept.Eyeshot.BackgroundSettings background, devDept.Eyeshot.LightSettings[] lights)
	{
		base.ComposeStrings(shadowQuality, background, lights);
		TextureOverExposureShader.AppendEnvironmentCode(this, ref vertexCode, ref fragmentCode);
	}

	public override void SetParameters(object data)
	{
		base.SetParameters(data);
		TextureOverExposureShader.SetUniforms(data, srq, textureOverExposure, programObj);
	}

	public override void SetTextureOverExposure(bool enabled)
	{
		// If the flag was false at initialization this call does nothing. Otherwise enabled is
		// converted by avf.ssc and sent as an integer uniform.
		if (textureOverExposure)
		{
			OpenGL.gl.Uniform1i.Invoke(GetUniformLocation(ResourceStrings.GetString(984978222)), avf.ssc(enabled));
		}
	}
}
