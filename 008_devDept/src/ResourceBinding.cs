/*
 * Binds a LayerInfo and a SlotRef with a RawBool Resource flag that reads true for any nonzero
 * value.
 */
using SharpDX.Mathematics.Interop;
internal struct ResourceBinding
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public LayerInfo Layer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SlotRef Slot;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Resource;
}
