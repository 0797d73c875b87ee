/*
 * Extends the avf shader with environment-map handling. After the base composes its vertex and
 * fragment sources, extra snippets are spliced in through srz. After the base sets its parameters,
 * an integer uniform is set to 1, and the environment intensity is zeroed when environment mapping
 * is off. Both helpers are static and take the sources or the GLShader as arguments.
 */
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

internal class EnvironmentShader : avf
{
	public EnvironmentShader(ShaderParameters shaderParameters) : base(shaderParameters) { }

	public EnvironmentShader() { }

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string shadowVertexString = ResourceStrings.GetString(984981499);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string shadowVertexStringIntel = ResourceStrings.GetString(984977539);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string shadowFragmentString = ResourceStrings.GetString(984977833);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string shadowFragmentStringIntel = ResourceStrings.GetString(984977940);

	protected override void ComposeStrings(realisticShadowQualityType realisticShadowQuality, BackgroundSettings backgroundSettings, LightSettings[] sceneLights)
	{
		base.ComposeStrings(realisticShadowQuality, backgroundSettings, sceneLights);

		// Must follow base.ComposeStrings, which fills vertexCode and fragmentCode before the
		// snippets are spliced in.
		InjectShaderSnippets(ref vertexCode, ref fragmentCode);
		sry(realisticShadowQuality);
	}

	internal static void InjectShaderSnippets(ref string vertex_shadow, ref string fragment_shadow)
	{
		srz(ref vertex_shadow, ResourceStrings.GetString(984978262), shadowVertexString);
		// The vertex and fragment sources each get a generic and an Intel snippet, and both Intel
		// entries use the same resource key.
		srz(ref vertex_shadow, ResourceStrings.GetString(984978301), shadowVertexStringIntel);

		srz(ref fragment_shadow, ResourceStrings.GetString(984978279), shadowFragmentString);
		srz(ref fragment_shadow, ResourceStrings.GetString(984978301), shadowFragmentStringIntel);
	}

	public override void SetParameters(object parameters)
	{
		base.SetParameters(parameters);
		ApplyUniforms(this, parameters, programObj);
	}

	internal static void ApplyUniforms(GLShader shader, object parameters, uint programObj)
	{
		// 1 - ambient, diffuse and specular - color
		OpenGL.gl.Uniform1i(GetUniformLocation(programObj, ResourceStrings.GetString(984978183)), 1);

		shader.apyk();

		// The cast expects parameters to be a ShaderParameters; any other type throws
		// InvalidCastException.
		if (!((ShaderParameters)parameters).EnvironmentMapping)
		{
			shader.SetEnvironmentIntensity(0);
		}
	}

	public override void SetEnvironmentIntensity(float environmentIntensity)
	{
		// Skips the GL call when the value equals the last one sent.
		if (lastEnvironmentIntensity != environmentIntensity)
		{
			lastEnvironmentIntensity = environmentIntensity;
			OpenGL.gl.Uniform1f(apyc, environmentIntensity);
		}
	}
}
