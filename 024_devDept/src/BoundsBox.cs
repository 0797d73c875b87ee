/// <summary>
/// Fills a fixed-layout struct from a FloatSource. Header reads its own fields first, then Width
/// and the private _height take one float each. GetOrder returns the marshaled size of the whole
/// struct, reserved floats included.
/// </summary>
internal struct BoundsBox : ISegmentSink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public PayloadHeader Header;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Width;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _height;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved0;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved1;

	public void Accept(FloatSource source)
	{
		Header.Accept(source);
		Width = source.egb;
		// _height has no accessor in this struct, so the value read here is held only as part of
		// the struct's layout.
		_height = source.ege;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOrder()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf<BoundsBox>(this);
	}
}
