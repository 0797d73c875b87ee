/*
 * Holds fourteen NativeBool values stored one after another inside a single struct, so they can be
 * kept or passed inline without a separate array.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Sequential layout keeps the slots in declaration order, so code reading them by position sees
/// Slot1 first and Slot14 last.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct InlineBuffer
{
	/// <summary>
	/// Each slot is hidden from debugger variable views; the attribute affects display only, not
	/// layout.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot6;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot7;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot8;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot9;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot10;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot11;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot12;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot13;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public NativeBool Slot14;
}
