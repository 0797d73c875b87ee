using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// Value type, so copies do not share field updates. The fields are hidden from the debugger view.
/// </summary>
internal struct TokenSpan : BindableBase
{
	/// <summary>
	/// Owner accessor pair, matching the one in RecordHeader.
	/// </summary>
	[SpecialName]
	public OwnerRef GetOwner()
	{
		return this.owner;
	}

	[SpecialName]
	public void SetOwner(OwnerRef value)
	{
		this.owner = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetOwner(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetOwner(value); }

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private OwnerRef owner;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char OpenTag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char CloseTag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Separator;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Terminator;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Count;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Marker;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Line;

	/// <summary>
	/// Four block descriptors stored in fixed slots.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo First;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo Second;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo Third;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo Fourth;
}
