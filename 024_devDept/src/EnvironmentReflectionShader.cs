/*
 * Reflection shader that layers environment-map support over the base reflection shader. Shader
 * source is composed by the base, then environment code is injected and shadow code appended.
 * Parameters are likewise applied by the base first, then the environment uniforms are set on the
 * program object.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Graphics;

internal class EnvironmentReflectionShader : ReflectionShader
{
    public EnvironmentReflectionShader(ReflectionShaderParameters parameters) : base(parameters)
    {
    }

    public EnvironmentReflectionShader()
    {
    }

    protected override void ComposeStrings(realisticShadowQualityType shadowQuality, BackgroundSettings background, LightSettings[] lights)
    {
        base.ComposeStrings(shadowQuality, background, lights);
        // Injection edits the source the base has just composed, and it runs before the shadow
        // code is appended.
        EnvironmentMapShader.InjectEnvironmentCode(ref vertexCode, ref fragmentCode);
        AppendShadowCode(shadowQuality);
    }

    public override void SetParameters(object parameters)
    {
        base.SetParameters(parameters);
        // Runs after the base so the environment uniforms use the program object the base set up.
        EnvironmentMapShader.ApplyEnvironmentUniforms(this, parameters, programObj);
    }

    public override void SetEnvironmentIntensity(float intensity)
    {
        // The last intensity is cached so the uniform is uploaded only when it changes; with
        // OpenGL this affects whichever program is current.
        if (lastEnvironmentIntensity != intensity)
        {
            lastEnvironmentIntensity = intensity;
            OpenGL.gl.Uniform1f.Invoke(environmentIntensityLocation, intensity);
        }
    }
}
