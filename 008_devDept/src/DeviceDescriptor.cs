/// <summary>
/// Describes a resource by integer Width, Height, Depth and Levels plus typed settings: a
/// BlockHeader, sampling and access modes, a BindingSet, ResourceMiscFlags and a ModeKind. Fields
/// are public and hidden from debugger windows, so callers fill them directly.
/// </summary>
internal struct DeviceDescriptor
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Width;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Height;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Depth;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Levels;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BlockHeader Flags;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SamplingMode Sampling;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public AccessMode Access;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BindingSet Layout;

	/// <summary>
	/// Misc combines ResourceMiscFlags bits with bitwise OR; a default struct leaves it at None,
	/// which is zero.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceMiscFlags Misc;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ModeKind ModeKind;
}
