/*
 * Has the same layout as ViewProjectionState, but the first padding slot holds the texture length.
 * Both structs therefore have the same marshalled size, and Attach fills three values from
 * ShaderParameters2.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using SharpDX;

internal struct ViewProjectionStateEx : IRenderItem
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public MaterialBlock Projection;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float NearPlane;

	/// <summary>
	/// Occupies the slot that is padding in ViewProjectionState, so the row stays 16 bytes.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float textureLength;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding1;

	public void Attach(ShaderParameters2 parameters)
	{
		Projection.Attach(parameters);
		NearPlane = parameters.EnvironmentIntensity;
		// Unlike ViewProjectionState, this struct also copies parameters.TextureLength.
		textureLength = parameters.TextureLength;
	}

	public int GetIndex()
	{
		return Marshal.SizeOf(this);
	}
}
