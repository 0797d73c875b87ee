/// <summary>
/// Fills a fixed-layout struct from a FloatSource. Accept first lets the embedded PayloadHeader
/// read its own fields, then copies two floats into Top and Bottom. GetOrder reports the struct's
/// marshaled size in bytes, which counts the two reserved floats that Accept leaves untouched.
/// </summary>
internal struct BorderSpacing : ISegmentSink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public PayloadHeader Header;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Top;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Bottom;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved0;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved1;

	public void Accept(FloatSource source)
	{
		Header.Accept(source);
		Top = source.efz;
		Bottom = source.ega;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOrder()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf<BorderSpacing>(this);
	}
}
