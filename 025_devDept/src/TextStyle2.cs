using System.Diagnostics;

/// <summary>
/// Plain record of text style values; the owner is reached only through GetParent and SetParent.
/// </summary>
internal struct TextStyle2 : BindableBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private OwnerRef owner;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Layer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo Color;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Style;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Text;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Prefix;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Suffix;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Separator;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Coordinate2D Start;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Coordinate2D End;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Marker;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Label;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Scale;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Alignment;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockInfo Background;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Top;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Right;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Bottom;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Row;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Column;

	/// <summary>
	/// Being a struct, a copy holds its own owner field, so SetParent on a copy leaves the original
	/// unchanged.
	/// </summary>
	public OwnerRef GetParent() => owner;

	public void SetParent(OwnerRef value)
	{
		owner = value;
	}

	OwnerRef BindableBase.GetRootNode() { return GetParent(); }
	void BindableBase.SetRootNode(OwnerRef value) { SetParent(value); }
}
