/*
 * Describes one light as three Vector4 values, then Vector3-plus-float pairs and scalar
 * parameters, arranged in 16-byte rows totalling 112 bytes. Load sets the enabled flag and
 * optionally the three vectors.
 */
using System.Diagnostics;
using SharpDX;

internal struct ShaderLightData
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 SecondVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 FirstVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 ThirdVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 LightPosition;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float IsEnabled;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 LightDirection;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float SpotAngle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 AuxiliaryVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Intensity;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Range;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Falloff;

	/// <summary>
	/// Completes the last row after Range and Falloff, so it holds 16 bytes.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Vector2 padding;

	/// <summary>
	/// If enabled is false, only IsEnabled is written, and the other fields keep their earlier
	/// values. A null first leaves all three vectors unchanged. Each array supplies the four
	/// components of a vector, and first fills FirstVector even though SecondVector comes first in
	/// the layout.
	/// </summary>
	internal void Load(bool enabled, float[] first, float[] second, float[] third)
	{
		IsEnabled = (enabled ? 1 : 0);
		if (!enabled)
		{
			return;
		}

		if (first != null)
		{
			FirstVector = new Vector4(first);
			SecondVector = new Vector4(second);
			ThirdVector = new Vector4(third);
		}
	}
}
