/// <summary>
/// Groups a TransformSource snapshot, three FloatVector4 values, two SharpDX RawVector3 points
/// named Origin and Target, and seven floats for offset, scale, rotation, opacity and depth. Every
/// field defaults to zero, so a default instance has ScaleX, ScaleY and Opacity at 0, not at
/// identity values.
/// </summary>
internal struct SceneTransform
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TransformSource Snapshot;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 Primary;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 Secondary;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 Tertiary;

	/// <summary>
	/// RawVector3 holds three floats, X, Y and Z; Origin and Target are stored independently of the
	/// FloatVector4 fields.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Mathematics.Interop.RawVector3 Origin;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Mathematics.Interop.RawVector3 Target;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float OffsetX;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float OffsetY;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float ScaleX;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float ScaleY;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Rotation;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Opacity;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Depth;
}
