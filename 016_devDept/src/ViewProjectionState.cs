/*
 * Pairs a MaterialBlock with one float padded to a 16-byte row. Attach fills both from
 * ShaderParameters2, and GetIndex reports the marshalled size.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using SharpDX;

internal struct ViewProjectionState : IRenderItem
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public MaterialBlock Projection;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float NearPlane;

	/// <summary>
	/// Three padding floats fill the row that starts with NearPlane.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding2;

	public void Attach(ShaderParameters2 parameters)
	{
		Projection.Attach(parameters);
		// NearPlane is taken from parameters.EnvironmentIntensity.
		NearPlane = parameters.EnvironmentIntensity;
	}

	public int GetIndex()
	{
		return Marshal.SizeOf(this);
	}
}
