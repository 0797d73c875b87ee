/*
 * Adds the texture over-exposure option to ReflectionShader: ApplyParameters stores the flag,
 * ComposeStrings appends TextureOverExposureShader code after the base vertex and fragment
 * sources, and SetParameters sets its uniforms after the base ones.
 */
using devDept.Graphics;
using System.Text;
using OpenGL;

internal sealed class OverExposureShader2 : ReflectionShader
{
	#region Fields

	public bool TextureOverExposureEnabled;

	#endregion

	#region Constructors

	public OverExposureShader2()
	{
	}


	public OverExposureShader2(devDept.Graphics.ReflectionShaderParameters instance) : base(instance)
	{
	}

	#endregion

	#region Public Methods

	public override void ApplyParameters(devDept.Graphics.ShaderParameters instance)
	{
		srs = true;

		TextureOverExposureEnabled = instance.TextureOverExposure;

		base.ApplyParameters(instance);
	}


	#endregion

	#region Protected Methods

	protected override void ComposeStrings(devDept.Graphics.realisticShadowQualityType shadowQuality, devDept.Eyeshot.BackgroundSettings background, devDept.Eyeshot.LightSettings[] lights)
	{
		base.ComposeStrings(shadowQuality, background, lights);

		TextureOverExposureShader.AppendEnvironmentCode(this, ref vertexCode, ref fragmentCode);
	}


	#endregion

	#region Public Methods

	public override void SetParameters(object p)
	{
		base.SetParameters(p);

		TextureOverExposureShader.SetUniforms(p, srq, TextureOverExposureEnabled, programObj);
	}


	public override void SetTextureOverExposure(bool b)
	{
		// The uniform is written only while the flag stored by ApplyParameters is on; otherwise
		// the call does nothing.
		if (TextureOverExposureEnabled)
			gl.Uniform1i(this.GetUniformLocation(ResourceStrings.GetString(984978222)), BoolConverter.ssc(b));
	}


	#endregion
}
