/// <summary>
/// Integer Width and Height; negative values are not rejected.
/// </summary>
internal struct Size2
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Width;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Height;
}
