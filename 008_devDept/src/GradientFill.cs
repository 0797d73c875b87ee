/// <summary>
/// Holds four FloatVector4 values, Start, End and two controls, then one float Offset; a default
/// instance has every component and the offset at zero.
/// </summary>
internal struct GradientFill
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 Start;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 End;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 Control1;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public FloatVector4 Control2;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Offset;
}
