/// <summary>
/// Holds the common leading fields that the other segment sinks embed and fill first in their own
/// Accept. Accept lets _bounds read its share, then copies a matrix, a clip region and two inset
/// values. GetOrder returns its marshaled byte size.
/// </summary>
internal struct PayloadHeader : ISegmentSink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private Bounds2 _bounds;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Matrix Origin;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ClipRegion Clip;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public EdgeInsets Margin;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public EdgeInsets Padding;

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOrder()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf<PayloadHeader>(this);
	}

	public void Accept(FloatSource source)
	{
		_bounds.Accept(source);
		Origin = source.efw;
		Clip = source.efr;
		Margin = source.efs;
		Padding = source.eft;
	}
}
