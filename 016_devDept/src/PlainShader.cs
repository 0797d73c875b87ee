/*
 * A shader built on LitShader that passes the texture over-exposure setting and a texture-length
 * value to the current OpenGL program as uniforms. SetParameters runs the base setup before its
 * own call on the program object.
 */
using gl = OpenGL.gl;

internal sealed class PlainShader : LitShader
{
	public PlainShader() : base() {
    }

    public override void SetParameters(object _params)
    {
       base.SetParameters(_params);

        mk.coj(_params, GetAlphaMap(), GetTextureOverExposure(), programObj);
    }

	public override void SetTextureOverExposure(bool _value) {
		if (GetTextureOverExposure()) {
			// BoolToInt turns the flag into the integer value that Uniform1i takes.
			gl.Uniform1i.Invoke(GetUniformLocation(ResourceStrings.GetString(-538640)), ShaderBase.BoolToInt(_value));
		}
	}

	public override void SetTextureLength(float _value) {
		gl.Uniform1f.Invoke(GetUniformLocation(ResourceStrings.GetString(-539106)), _value);
	}
}
