/// <summary>
/// Fills a fixed-layout struct from a FloatSource: the embedded header reads its fields first, then
/// Offset takes one float. GetOrder returns the marshaled size of the whole struct.
/// </summary>
internal struct OffsetBox : ISegmentSink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public PayloadHeader Header;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Offset;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved0;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved1;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved2;

	public void Accept(FloatSource source)
	{
		Header.Accept(source);
		// Offset reads egb, the same member BoundsBox uses for Width; the three reserved floats
		// are never set here.
		Offset = source.egb;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOrder()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf<OffsetBox>(this);
	}
}
