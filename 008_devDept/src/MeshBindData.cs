/*
 * Holds per-mesh vectors and scalars in a fixed field order; Initialize sets the enable flag and
 * copies position, normal and tangent arrays into Vector4 fields, while the remaining fields are
 * set directly.
 */
using System.Diagnostics;

internal struct MeshBindData
{
	/// <summary>
	/// Enabled becomes 1f or 0f. A disabled call or null positions returns early and keeps the old
	/// vectors; normals and tangents are read only when positions is non-null.
	/// </summary>
	internal void Initialize(bool enabled, float[] positions, float[] normals, float[] tangents)
	{
		this.Enabled = (enabled ? 1f : 0f);
		if (!enabled)
		{
			return;
		}
		if (positions != null)
		{
			this.Positions = new SharpDX.Vector4(positions);
			this.Normals = new SharpDX.Vector4(normals);
			this.Tangents = new SharpDX.Vector4(tangents);
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Normals;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Positions;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Tangents;

	/// <summary>
	/// Each Vector3 is followed by a float, so XCurve with Enabled fills 12 + 4 = 16 bytes, as do
	/// YCurve with Scale and ZCurve with Offset; reordering the fields changes this layout.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 XCurve;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Enabled;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 YCurve;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Scale;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 ZCurve;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Weight;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Bias;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SharpDX.Vector2 renderMode;
}
