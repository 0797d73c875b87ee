/// <summary>
/// Holds a vector, packed colour value and scalar components that are filled all at once from a
/// BlockReader. GetPriority returns the struct's marshaled byte size.
/// </summary>
internal struct ColorSample : ICommandSink
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SharpDX.Vector2 Tint;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint Argb;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Hue;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Saturation;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public uint Alpha;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved0;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float _reserved1;

	[System.Runtime.CompilerServices.SpecialName]
	public int GetPriority()
	{
		return System.Runtime.InteropServices.Marshal.SizeOf<ColorSample>(this);
	}

	public void Submit(BlockReader reader)
	{
		// Assigning to this replaces every field at once, the reserved floats included, so no
		// value from before the call survives; nothing is merged field by field.
		this = reader.smr;
	}
}
