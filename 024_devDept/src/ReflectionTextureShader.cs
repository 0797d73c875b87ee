/*
 * Adds a texture overexposure option to the cec shader: the flag is read at Initialize and passed
 * to ShaderStringBuilder, and SetTextureOverExposure sets the overExposure uniform only when the
 * flag was on.
 */
using System.Diagnostics;
using devDept.Eyeshot.Control;
using devDept.Graphics;

internal sealed class ReflectionTextureShader : cec
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool textureOverExposure;

	public ReflectionTextureShader(ReflectionShaderParameters parameters)
		: base(parameters)
	{
	}

	public ReflectionTextureShader()
	{
	}

	public override void Initialize(ShaderParameters parameters)
	{
		jnm = true;
		// Both fields are set before base.Initialize, so they already hold their values while it
		// runs.
		textureOverExposure = parameters.TextureOverExposure;
		base.Initialize(parameters);
	}

	public override void SetParameters(object parameters)
	{
		base.SetParameters(parameters);
		ShaderStringBuilder.vju(parameters, jnk, textureOverExposure, programObj);
	}

	public override void SetTextureOverExposure(bool enabled)
	{
		if (textureOverExposure)
		{
			OpenGL.gl.Uniform1i.Invoke(GetUniformLocation("overExposure"), BoolConverter.jnw(enabled));
		}
	}

	protected override void ComposeStrings(devDept.Graphics.realisticShadowQualityType shadowQuality, BackgroundSettings background, devDept.Eyeshot.LightSettings[] lights)
	{
		base.ComposeStrings(shadowQuality, background, lights);
		// Runs after the base has composed the code, so ShaderStringBuilder edits the finished
		// vertex and fragment strings through ref.
		ShaderStringBuilder.vjt(this, ref vertexCode, ref fragmentCode);
	}
}
