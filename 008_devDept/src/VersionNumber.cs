/// <summary>
/// Major and Minor version integers, both zero in a default instance.
/// </summary>
internal struct VersionNumber
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Major;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Minor;
}
