/// <summary>
/// A mutable value type that holds one annotation's text, placement and display settings in public
/// fields: strings for name, description, font, style, units and the like, two Vector33 values,
/// rotation, scale and offset as doubles, a uint code, a run of ushort settings and a Frame2. The
/// key sits in a private field reached only through GetKey and SetKey, which satisfy
/// ICurveKeyAccessor. A default instance has every string null, every number zero and a default
/// key.
/// </summary>
internal struct AnnotationRecord : ICurveKeyAccessor
{
	/// <summary>
	/// Private so that callers go through GetKey and SetKey; there is no check or side effect in
	/// between, so any value, including the default, can be stored.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private ChannelData key;

	/// <summary>
	/// Every field carries DebuggerBrowsable(Never), which hides it from debugger variable windows;
	/// it has no effect on reading or writing the field in code.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Name;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Description;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Remark;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Courier;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Prefix;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Postfix;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Font;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Style;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Units;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Source;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vector33 Created;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Rotation;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Scale;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Offset;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vector33 Shipped;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint Code;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Color;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Layer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort LineType;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Weight;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Alignment;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Justification;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Direction;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Precision;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Mode;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Count;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ushort Level;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Frame2 Frame;

	/// <summary>
	/// Marked readonly, so calling it on a readonly field or an in parameter does not force a
	/// defensive copy of this large struct.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public readonly ChannelData GetKey()
	{
		return key;
	}

	/// <summary>
	/// Because this is a struct, calling SetKey on a copy, such as a value taken from a list
	/// indexer or a foreach variable, changes only that copy and leaves the stored record
	/// unchanged.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public void SetKey(ChannelData value)
	{
		key = value;
	}
}
