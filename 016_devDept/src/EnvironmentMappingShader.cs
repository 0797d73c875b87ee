/*
 * Sets up an environment-mapping shader. Its parameter step sets one integer uniform to 1, calls
 * ivy, and sets the environment intensity to zero when the ShaderParameters say mapping is off.
 */
using System;
using System.Text;
using devDept.Graphics;
using OpenGL;

internal class EnvironmentMappingShader : ShaderBase
{
    public EnvironmentMappingShader()
    {
    }

    public override void SetParameters(Object parameters)
    {
        base.SetParameters(parameters);

        ApplyShaderParameters(this, parameters, this.programObj);
    }

    internal static void ApplyShaderParameters(GLShader obj, Object parameters, uint programObj)
    {
        var loc = GLShader.GetUniformLocation(programObj, ResourceStrings.GetString(-538679));
        gl.Uniform1i(loc, 1);

        obj.ivy();

        if (!((ShaderParameters)parameters).EnvironmentMapping) obj.SetEnvironmentIntensity(0.0f);
    }

    public override void SetEnvironmentIntensity(float intensity)
    {
        // Caches the last value sent, so repeated calls with the same intensity skip the GL
        // uniform update.
        if (lastEnvironmentIntensity != intensity)
        {
            lastEnvironmentIntensity = intensity;
            gl.Uniform1f(this.ivq, intensity);
        }
    }
}
